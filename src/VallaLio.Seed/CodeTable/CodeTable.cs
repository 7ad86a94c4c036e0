using System.Collections.Generic;
using System.Linq;

namespace VallaLio.Seed.CodeTable
{
    public class CodeItem
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// A table of codes declared as public CodeItem fields of the derived class.
    /// </summary>
    public abstract class CodeTable
    {
        public IEnumerable<CodeItem> Values()
        {
            return GetType().GetFields().Where(f => f.FieldType == typeof(CodeItem)).Select(f => (CodeItem)f.GetValue(this)).ToList();
        }
    }
}
