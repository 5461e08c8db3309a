/*
 * Reads preset values out of the hosting web page. HtmlItem looks up an HTML element by id through
 * the browser bridge and returns its value attribute as a string, double, uint or bool. Each
 * parameter class builds its element ids by appending fixed suffixes to a caller-given prefix, so
 * one class can load several instances. A missing element yields the given default, while a
 * present but unparsable value makes the parse throw.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PresetEdit
{
    public class HtmlItem
    {
        public static string GetString(string elemid)
        {
            var element = System.Windows.Browser.HtmlPage.Document.GetElementById(elemid);

            // A missing element is reported as null, which each typed getter below turns into its
            // default.
            if (element == null)
	            return null;

            return element.GetAttribute("value");
        }

        public static double GetDouble(string elemid, double dDefault)
        {
            string  value = GetString(elemid);

            if (value == null)
	            return dDefault;

            return USDouble.Parse(value);
        }

        public static uint GetUint(string elemid, uint nDefault)
        {
            string  value = GetString(elemid);

            if (value == null)
	            return nDefault;

            // uint.Parse throws on text that is not a whole number, is negative or is too large;
            // only a missing element falls back to nDefault.
            return uint.Parse(value);
        }

        public static bool GetBool(string elemid, bool bDefault)
        {
            string  value = GetString(elemid);

            if (value == null)
	            return bDefault;

            // Any nonzero number counts as true, so "0" is false and "2" is true; text such as
            // "true" does not parse as a uint and throws.
            return (uint.Parse(value) == 0) ? false : true;
        }
    }

    public class GainParam
    {
        public double gainL;
        public double gainR;

        public GainParam(string prefix)
        {
            // With a prefix of "out_" this reads the element with id out_gainl, and a missing
            // element gives 0.
            gainL = HtmlItem.GetDouble(prefix + "gainl", 0);
            gainR = HtmlItem.GetDouble(prefix + "gainr", 0);
        }
    }

    public class AgcParam
    {
        public double gain;
        public bool gate;
        public uint release;

        public AgcParam(string prefix)
        {
            gain = HtmlItem.GetDouble(prefix + "drive", 0);
            gate = HtmlItem.GetBool(prefix + "gate", false);
            release = HtmlItem.GetUint(prefix + "release", 0);
        }
    }

    public class BassParam
    {
        public double phatBass;
        public double deepBass;

        public BassParam(string prefix)
        {
            phatBass = HtmlItem.GetDouble(prefix + "phat", 0);
            deepBass = HtmlItem.GetDouble(prefix + "deep", 0);
        }
    }

    public class MixParam
    {
        public double low;
        public double middle;
        public double high;

        public MixParam(string prefix)
        {
            low = HtmlItem.GetDouble(prefix + "low", 0);
            middle = HtmlItem.GetDouble(prefix + "middle", 0);
            high = HtmlItem.GetDouble(prefix + "high", 0);
        }
    }

    public class LimitParam
    {
        public double limit;

        public LimitParam(string prefix)
        {
            limit = HtmlItem.GetDouble(prefix + "limit", 0);
        }
    }

    public class OutputParam : GainParam
    {
        public uint filter;

        /// <summary>
        /// The base constructor reads gainl and gainr with the same prefix before filter is read
        /// here.
        /// </summary>
        public OutputParam(string prefix)
            : base(prefix)
        {
            filter = HtmlItem.GetUint(prefix + "filter", 0);
        }
    }

    public class BypassParam
    {
        public bool bypass;

        public BypassParam()
        {
            // Uses the fixed id "bypass" with no prefix, so a page has one such value.
            bypass = HtmlItem.GetBool("bypass", false);
        }
    }
}
