using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace VallaLio.Seed.Validator.DataAnnotations
{
    /// <summary>
    /// E-mail format check; an empty value passes, so Required decides whether one is needed.
    /// </summary>
    public class EmailValidAttribute : ValidationAttribute
    {
        static readonly Regex EmailFormat = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public override bool IsValid(object value)
        {
            var text = value as string;
            return string.IsNullOrEmpty(text) || EmailFormat.IsMatch(text);
        }
    }
}
