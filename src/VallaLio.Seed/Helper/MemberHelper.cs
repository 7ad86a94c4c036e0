using System;
using System.Linq.Expressions;

namespace VallaLio.Seed.Helper
{
    /// <summary>
    /// Names of the members that lambda expressions read, e.g. x => x.Code gives "Code".
    /// </summary>
    public static class MemberHelper
    {
        public static string Name<T>(Expression<Func<T, object>> expression)
        {
            return Name((LambdaExpression)expression);
        }

        public static string Name<T>(Expression<Func<T>> expression)
        {
            return Name((LambdaExpression)expression);
        }

        static string Name(LambdaExpression expression)
        {
            // A value-type member boxed to object arrives wrapped in a Convert.
            var body = expression.Body is UnaryExpression ? ((UnaryExpression)expression.Body).Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
