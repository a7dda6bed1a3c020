/*
 * Base for loaders that fetch a TextAsset by path and leave it in m_textAsset.
 */
using UnityEngine;


public abstract class LogicDataTextLoader
{
    public TextAsset m_textAsset = null;

    public abstract void LoadTextAsset(string fileName);
}
