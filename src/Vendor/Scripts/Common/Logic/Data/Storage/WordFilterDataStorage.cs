/*
 * Reads the "word_filter" text asset from an asset bundle and splits it into one word per line.
 * Each word is kept regex-escaped in ProhibitableWords.
 */
using System;
using System.Text.RegularExpressions;

[Serializable]
public class WordFilterDataStorage : LogicDataStorageBase
{
    #region constant member
    private const string m_kPlistFileName = "word_filter";
    #endregion

    #region private member data
    private string[] m_prohibitableWords;
    #endregion

    private string[] delimiterChars = { "\r\n" };

    public WordFilterDataStorage( string path )
    {
        LoadTextFile( m_kPlistFileName );
    }

    #region accessor
    public string[] ProhibitableWords
    {
        get { return m_prohibitableWords; }
    }
    #endregion

    public override void Load(PList plist)
    {
    }

    public void LoadTextFile(string path)
    {
        AssetBundleTextLoader loader = new AssetBundleTextLoader();
        loader.LoadTextAsset( path );

        string text = loader.m_textAsset.text;
        // Only CRLF ends a line, and RemoveEmptyEntries drops blank lines, so "foo\r\n\r\nbar"
        // gives two words.
        var words = text.Split( delimiterChars, System.StringSplitOptions.RemoveEmptyEntries );
        for ( int i = 0; i < words.Length; i++ )
        {
            // Escaping lets each word be placed in a regular expression as literal text; for
            // example, "a.b" becomes "a\.b".
            words[ i ] = Regex.Escape( words[ i ] );
        }

        m_prohibitableWords = words;
    }
}
