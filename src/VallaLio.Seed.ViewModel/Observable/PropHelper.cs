namespace VallaLio.Seed.ViewModel.Observable
{
    using System.Linq.Expressions;

    /// <summary>
    /// Provides static methods to retrieve property names as strings using lambda expressions. Allows property names to be referenced safely in strongly typed contexts.
    /// </summary>
    public static class PropHelper
    {
        public static string Name<T>(Expression<System.Func<T>> expression)
        {
            // A value-type property boxed to object arrives wrapped in a Convert UnaryExpression,
            // so unwrap its Operand; a body that is no member access throws InvalidCastException.
            var member=expression.Body as UnaryExpression != null ? (MemberExpression)((UnaryExpression)expression.Body).Operand : (MemberExpression)expression.Body;
            return member.Member.Name;
        }
    }
}
