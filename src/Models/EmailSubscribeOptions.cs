/*
 * Pairs a text option with an integer value; its only constructor requires both.
 */
namespace MelbeNor.Models
{
    public class EmailSubscribeOption
    {
        public string Option { get; set; }
        public int Value { get; set; }

        public EmailSubscribeOption(string _option, int _value)
        {
            this.Option = _option;
            this.Value = _value;
        }
    }
}
