using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using VallaLio.Seed.ExceptionHandling;
using VallaLio.Seed.Validator;

namespace VallaLio.Seed.NLayer.ExceptionHandling
{
    /// <summary>
    /// Broken business rules, each reported with its message and code.
    /// </summary>
    public class BusinessRulesException : AppException
    {
        public BusinessRulesException(string message, string code)
            : this(new List<InvalidItem> { new InvalidItem(message, code) })
        {
        }

        public BusinessRulesException(List<InvalidItem> report)
            : base(string.Join(Environment.NewLine, report.Select(item => item.Message)), report.Select(item => item.Code).FirstOrDefault())
        {
            Report = report;
        }

        /// <summary>
        /// The report comes from the configured entity validator.
        /// </summary>
        public BusinessRulesException(DataException dataException)
            : this(EntityValidatorFactory.CreateValidator().ReportFromDataException(dataException).ToList())
        {
        }

        public IEnumerable<InvalidItem> Report { get; private set; }
    }

    /// <summary>
    /// A failure of the program's set-up or operation rather than of the caller's data.
    /// </summary>
    public class OperativityException : AppException
    {
        public OperativityException(string message, string code) : base(message, code)
        {
        }
    }

    /// <summary>
    /// The fault detail that carries a BusinessRulesException's report to a WCF client.
    /// </summary>
    [DataContract]
    public class BusinessRulesFaultDetail
    {
        [DataMember]
        public List<InvalidItem> Report { get; set; }
    }
}
