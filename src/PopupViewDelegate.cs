/*
 * Holds one public callback that receives an int and is named for popup button clicks.
 */
using System;



public class PopupViewDelegate
{
    public Action<int> ButtonClicked;
}
