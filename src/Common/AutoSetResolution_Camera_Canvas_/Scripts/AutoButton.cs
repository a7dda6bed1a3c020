/*
 * Marker component that makes Unity add a Button to its GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Button))]
public class AutoButton : MonoBehaviour
{
    
}
