namespace VallaLio.Seed.Validator
{
    /// <summary>
    /// One broken rule: its message and the code that names it.
    /// </summary>
    public class InvalidItem
    {
        public InvalidItem()
        {
        }

        public InvalidItem(string message, string code)
        {
            Message = message;
            Code = code;
        }

        public string Message { get; set; }

        public string Code { get; set; }
    }
}
