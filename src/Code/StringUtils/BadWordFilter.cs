/*
 * Finds or masks listed words using one case-insensitive regex, built once from the escaped words
 * joined by alternation. Each match is replaced by replaceString repeated once per matched
 * character.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

public class BadWordFilter
{
    Regex m_regex;
    MatchEvaluator m_matchEvalueator;

    string m_replaceString;
    StringBuilder m_stringBuilder;

    public BadWordFilter(string[] prohibitableWords, string replaceString = "*")
    {
        m_stringBuilder = new StringBuilder();
        m_replaceString = replaceString;
        // Each word is escaped so it matches literally, and at each position the alternatives are
        // tried in array order.
        m_regex = new Regex(string.Join("|", System.Array.ConvertAll<string, string>(prohibitableWords, Regex.Escape)), RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
        m_matchEvalueator = replaceProhibitableWordString;
    }

    public string FilterProhibitableWords(string text)
    {
        return m_regex.Replace(text, m_matchEvalueator);
    }

    private string replaceProhibitableWordString(Match m)
    {
        // One builder is reused and emptied for each match. For example, a 4-character match gives
        // "****" with "*" and 8 characters with "##".
        m_stringBuilder.Remove(0, m_stringBuilder.Length);

        for (int i = 0; i < m.Length; ++i)
        {
            m_stringBuilder.Append(m_replaceString);
        }
        return m_stringBuilder.ToString();
    }

    public bool CheckUsingProhibitableWord(string text)
    {
        return m_regex.IsMatch(text);
    }

    public bool CheckUsingProhibitableWord(string text, out List<string> usingProhibitableWords)
    {
        MatchCollection mc = m_regex.Matches(text);

        usingProhibitableWords = new List<string>();

        for (int i = 0; i < mc.Count; ++i)
        {
            // Groups[0] holds the whole match, so a word appears once per occurrence.
            usingProhibitableWords.Add(mc[i].Groups[0].Value);
        }

        return mc.Count > 0;
    }
}
