using System.Linq;
using System.Linq.Expressions;

namespace ZenviVexAdminUtility.Extensions
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// Orders by the entity property named in property: descending when direction is "desc",
        /// else ascending. The ordering stays in the query, so Skip and Take still run in the
        /// database.
        /// </summary>
        public static IQueryable<T> OrderBy<T>(this IQueryable<T> source, string property, string direction)
        {
            ParameterExpression parameter = Expression.Parameter(typeof(T), "p");
            MemberExpression member = Expression.Property(parameter, property);
            string method = direction?.ToLower() == "desc" ? nameof(Queryable.OrderByDescending) : nameof(Queryable.OrderBy);
            MethodCallExpression call = Expression.Call(typeof(Queryable), method, new[] { typeof(T), member.Type },
                source.Expression, Expression.Quote(Expression.Lambda(member, parameter)));
            return source.Provider.CreateQuery<T>(call);
        }
    }
}
