/*
 * Reads the member name out of a lambda such as p => p.Name, so property names come from code
 * rather than typed strings.
 */
using System;
using System.Linq.Expressions;


namespace TelroNor.Model
{
    public class CommonFun
    {
        /// <summary>
        /// 获取属性名字
        /// </summary>
        public static string GetPropertyName<T, U>(Expression<Func<T, U>> expr)
        {
            string result = "";
            // A value-type member read as object arrives wrapped in a conversion node, hence the
            // UnaryExpression branch; any other body shape returns the empty result.
            if (expr.Body is MemberExpression)
                result = (expr.Body as MemberExpression).Member.Name;
            else if (expr.Body is UnaryExpression)
                result = ((expr.Body as UnaryExpression).Operand as MemberExpression).Member.Name;

            return result;
        }
    }
}
