/*
 * Parses an XML property list into a string-keyed dictionary of boxed values. Every Load path ends
 * in Load(XDocument), which takes the plist root's dict child and walks its children in key/value
 * pairs. ParseValue turns each value element into a string, int, float, double, bool, nested PList
 * or List<object>.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

public class PList : Dictionary<string, object>
{
    public PList() { }

    public PList(string file)
    {
        Load(file);
    }

    public PList(XmlReader reader)
    {
        Load(reader);
    }

    public PList(XDocument doc)
    {
        Load(doc);
    }

    public void Load(string file)
    {
        // Only this overload clears first. The XmlReader and XDocument paths add to existing
        // entries, and a repeated key overwrites the earlier value through the indexer.
        this.Clear();

        var data = new XmlReaderSettings();
        data.ProhibitDtd = false;
        data.XmlResolver = null;

        Load(XmlReader.Create(file, data));
    }

    public void Load(XDocument doc)
    {
        var plist = doc.Element("plist");
        var dict = plist.Element("dict");

        var elements = dict.Elements();

        Parse(this, elements);
    }

    public void Load(XmlReader reader)
    {
        Load(XDocument.Load(reader));
    }

    private void Parse(PList dict, IEnumerable<XElement> elements)
    {
        // Children alternate key then value, so the loop steps by two, and each key's text becomes
        // the entry name.
        for (int i = 0; i < elements.Count(); i += 2)
        {
            XElement el = elements.ElementAt(i);
            XElement val = elements.ElementAt(i + 1);

            dict[el.Value] = ParseValue(val);
        }
    }

    private List<object> ParseArray(IEnumerable<XElement> elements)
    {
        var array = new List<object>();

        foreach (var element in elements)
        {
            object val = ParseValue(element);
            array.Add(val);
        }

        return array;
    }

    private object ParseValue(XElement val)
    {
        // The tag decides the boxed type, and loaders unbox with exact types. A field read as
        // double needs a double tag, because real and float tags box a float, and unboxing that as
        // double throws InvalidCastException. Empty numeric text yields zero.
        switch (val.Name.ToString())
        {
            case "string": return val.Value != null ? val.Value : string.Empty;
            case "integer":
            case "int": return val.Value != null && val.Value != string.Empty ? int.Parse(val.Value) : 0;
            case "real":
            case "float": return val.Value != null && val.Value != string.Empty ? float.Parse(val.Value, CultureInfo.InvariantCulture) : 0.0f;
            case "double": return val.Value != null && val.Value != string.Empty ? double.Parse(val.Value, CultureInfo.InvariantCulture) : 0.0;
            case "true": return true;
            case "false": return false;
            case "dict":
                {
                    var dict = new PList();
                    Parse(dict, val.Elements());
                    return dict;
                }
            case "array":
                {
                    var array = ParseArray(val.Elements());
                    return array;
                }
        }

        // Any other tag ends the whole load with this exception.
        throw new ArgumentException("Unsupported");
    }
}
