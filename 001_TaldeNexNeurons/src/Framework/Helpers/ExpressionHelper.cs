/*
 * Gets a member's name from an expression tree, so x => x.Title gives "Title". It unwraps a lambda
 * and reads the member access inside it.
 */
using System;
using System.Linq.Expressions;

namespace TaldeNex.Neurons.Framework.Helpers
{
    public static class ExpressionHelper
    {
        public static string GetMemberName<T, T2>(Expression<Func<T, T2>> expression)
        {
            return GetMemberName((Expression)expression);
        }

        public static string GetMemberName(this Expression expr)
        {
           
            if (expr.NodeType == ExpressionType.Lambda) return GetMemberName(((LambdaExpression)expr).Body);
            if (expr.NodeType == ExpressionType.MemberAccess) return ((MemberExpression)expr).Member.Name;
          
            // Any other node, such as a method call or a cast wrapping the member, throws here.
            throw new NotImplementedException(expr.NodeType + " is unsupported.");
        }
    }
}
