namespace ValbeLia.ObdeVo.Domain.ModelProperties
{
    /// <summary>
    /// A short piece of text, such as a name or an identifier.
    /// </summary>
    public class ShortText
    {
        private readonly string text;

        public ShortText(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }
    }
}
