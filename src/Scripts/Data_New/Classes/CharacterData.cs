/*
 * Holds one character row and converts its stats into BigInteger values as it loads. Attack and HP
 * arrive as doubles and go through a whole-number string. The other five stats arrive as ints and
 * are widened to long. char_motion becomes a map from motion number to a list of floats.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class CharacterData
{
    public string name;
    public string desc;
    public int symbol;
    public PelbeLor.Library.BigInteger attack;
    public PelbeLor.Library.BigInteger hp;
    public PelbeLor.Library.BigInteger critical_rate;
    public PelbeLor.Library.BigInteger critical_damage;
    public PelbeLor.Library.BigInteger attack_range;
    public PelbeLor.Library.BigInteger attack_delay;
    public PelbeLor.Library.BigInteger move_speed;
    public int passive_group;
    public int default_character;
    public int cost_type;
    public double cost;
    public Dictionary<int, List<float>> char_motion;

    public CharacterData()
    {
    }

    public static CharacterData LoadFromPlist(PList plist)
    {
        CharacterData v_characterData = new CharacterData();

        v_characterData.name = (string)plist["name"];
        v_characterData.desc = (string)plist["desc"];
        v_characterData.symbol = (int)plist["symbol"];
        // The "0" custom format rounds to a whole number with no decimal point, so 1234.6 becomes
        // "1235". That string is passed with 10 to the string constructor.
        v_characterData.attack = new PelbeLor.Library.BigInteger(((double)plist["attack"]).ToString("0"), 10);
        v_characterData.hp = new PelbeLor.Library.BigInteger(((double)plist["hp"]).ToString("0"), 10);
        v_characterData.critical_rate = new PelbeLor.Library.BigInteger((long)((int)plist["critical_rate"]));
        v_characterData.attack_range = new PelbeLor.Library.BigInteger((long)((int)plist["attack_range"]));
        v_characterData.critical_damage = new PelbeLor.Library.BigInteger((long)((int)plist["critical_damage"]));
        v_characterData.attack_delay = new PelbeLor.Library.BigInteger((long)((int)plist["attack_delay"]));
        v_characterData.move_speed = new PelbeLor.Library.BigInteger((long)((int)plist["move_speed"]));
        v_characterData.passive_group = (int)plist["passive_group"];
        // The plist key is "default", not the field name.
        v_characterData.default_character = (int)plist["default"];
        v_characterData.cost_type = (int)plist["cost_type"];
        v_characterData.cost = (double)plist["cost"];

        v_characterData.char_motion = new Dictionary<int, List<float>>();

        foreach (KeyValuePair<string, object> kv in (PList)plist["char_motion"])
        {
            int key = int.Parse(kv.Key);

            v_characterData.char_motion.Add(key, new List<float>());

            // Inner keys are ignored. Each inner value must be stored under a real or float tag,
            // because PList boxes those as float and the (float) unbox accepts nothing else.
            foreach (KeyValuePair<string, object> kv2 in (PList)kv.Value)
            {
                v_characterData.char_motion[key].Add((float)kv2.Value);
            }
        }

        return v_characterData;
    }
}
