/*
 * Assembly-level attribute that carries one entity's metadata: its full name, whether it is an
 * aggregate root, its associated entity names and its method names. AllowMultiple lets one
 * assembly hold one instance per entity.
 */
using System;

namespace EvneNor.Extensions.CodeAnalysis.Attributes;

// 由 EntityMetadataGenerator 为每个实体生成的程序集特性
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class EntityMetadataAttribute : Attribute
{
    public EntityMetadataAttribute(string entityFullName, bool isAggregateRoot, string[] associatedEntities,
        string[] methods)
    {
        EntityFullName = entityFullName;
        IsAggregateRoot = isAggregateRoot;
        AssociatedEntities = associatedEntities;
        Methods = methods;
    }

    public string EntityFullName { get; }
    public bool IsAggregateRoot { get; }
    public string[] AssociatedEntities { get; }
    public string[] Methods { get; }
}
