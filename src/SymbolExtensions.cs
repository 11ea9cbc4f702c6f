/*
 * Roslyn symbol checks that classify classes by simple type name and ignore namespaces.
 */
using System.Linq;
using Microsoft.CodeAnalysis;

namespace EvneNor.Extensions.CodeAnalysis.SourceGenerators;

internal static class SymbolExtensions
{
    // 继承自名为 Entity 的类（含 Entity<TKey>）即为实体
    public static bool IsEntity(this INamedTypeSymbol symbol)
    {
        // The walk starts at the base type, so a class named Entity is not itself an entity. Order
        // : Base : Entity<int> matches on the second step.
        for (var type = symbol.BaseType; type != null; type = type.BaseType)
        {
            if (type.Name == "Entity") return true;
        }

        return false;
    }

    // 实现 IAggregateRoot 接口即为聚合根
    public static bool IsAggregateRoot(this INamedTypeSymbol symbol) =>
        symbol.AllInterfaces.Any(i => i.Name == "IAggregateRoot");
}
