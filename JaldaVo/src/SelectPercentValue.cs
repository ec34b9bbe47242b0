/*
 * Pairs display text with a numeric value as a simple mutable item; both properties only read and
 * write their backing fields.
 */
namespace JaldaVo
{
    public class SelectPercentValue
    {
        private string _text;
        private double _value;

        public SelectPercentValue(string Text, double value)
        {
            _text = Text;
            _value = value;
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public double Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
