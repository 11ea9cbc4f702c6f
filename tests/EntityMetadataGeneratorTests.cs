/*
 * Runs the EntityMetadataGenerator over small sources, emits and loads the compiled assembly, and
 * asserts on its EntityMetadataAttribute instances. The shared Model prefix adds a Base entity
 * that reaches IAggregateRoot only through IRoot, so every case also yields M.Base.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using EvneNor.Extensions.CodeAnalysis.Attributes;
using EvneNor.Extensions.CodeAnalysis.SourceGenerators;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;

namespace EvneNor.Extensions.CodeAnalysis.Tests;

public class EntityMetadataGeneratorTests
{
    private const string Model = """
        using System.Collections.Generic;
        namespace M;
        public abstract class Entity<TKey> { public TKey Id { get; set; } }
        public interface IAggregateRoot { }
        public interface IRoot : IAggregateRoot { }
        public class Base : Entity<int>, IRoot { }

        """;

    // 编译源码、运行生成器，并从生成的程序集中读回元数据
    private static EntityMetadataAttribute[] Generate(string source)
    {
        // References every loaded non-dynamic assembly that has a file path, plus the attribute's
        // own assembly so the generated attributes resolve.
        var references = AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic && a.Location != "")
            .Select(a => MetadataReference.CreateFromFile(a.Location))
            .Append(MetadataReference.CreateFromFile(typeof(EntityMetadataAttribute).Assembly.Location));
        // A unique assembly name per call lets repeated tests load their output into the shared
        // default load context.
        var compilation = CSharpCompilation.Create("Model" + Guid.NewGuid().ToString("N"),
            new[] { CSharpSyntaxTree.ParseText(Model + source) }, references,
            new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
        CSharpGeneratorDriver.Create(new EntityMetadataGenerator())
            .RunGeneratorsAndUpdateCompilation(compilation, out var output, out _);
        using var stream = new MemoryStream();
        var result = output.Emit(stream);
        // Generator or compile errors fail the test here, with the diagnostics in the message.
        Assert.True(result.Success, string.Join("\n", result.Diagnostics));
        return AssemblyLoadContext.Default.LoadFromStream(new MemoryStream(stream.ToArray()))
            .GetCustomAttributes<EntityMetadataAttribute>().ToArray();
    }

    [Fact]
    public void GeneratesMetadataForEachEntity()
    {
        // ToDictionary throws on a duplicate name, so the two partial Line declarations must yield
        // a single entry.
        var entities = Generate("""
            #nullable enable
            public class Order : Base
            {
                private Customer? _customer;
                public List<Line?> Lines { get; } = new();
                public Note Note { get; set; }
                public Order() { }
                static Order() { }
                public void Ship() { }
            }
            public partial class Line : Entity<int> { }
            public partial class Line { public Note? Note; public void Move() { } }
            public class Customer : Entity<int> { }
            public class Note : Entity<int> { }
            """).ToDictionary(e => e.EntityFullName);

        Assert.Equal(new[] { "M.Base", "M.Customer", "M.Line", "M.Note", "M.Order" }, entities.Keys.OrderBy(k => k));
        Assert.True(entities["M.Order"].IsAggregateRoot);
        Assert.False(entities["M.Line"].IsAggregateRoot);
        // Nullable and List element types are unwrapped: List<Line?> gives M.Line, Note gives
        // M.Note and the Customer? field gives M.Customer. The expected order puts both property
        // types before the field type.
        Assert.Equal(new[] { "M.Line", "M.Note", "M.Customer" }, entities["M.Order"].AssociatedEntities);
        // The instance constructor appears as .ctor and the static one as .cctor, both after the
        // ordinary method.
        Assert.Equal(new[] { "Ship", ".ctor", ".cctor" }, entities["M.Order"].Methods);
        // Line's association comes from its second partial part, so members from all partial
        // declarations are merged.
        Assert.Equal(new[] { "M.Note" }, entities["M.Line"].AssociatedEntities);
        Assert.Equal(new[] { "Move" }, entities["M.Line"].Methods);
    }

    [Fact]
    public void ListsOnlyPublicEntitiesOnceWithoutSelfAssociation()
    {
        var entities = Generate("""
            public class Totals { }
            internal class Hidden : Entity<int> { }
            public class Node : Entity<int>
            {
                public Node Parent { get; set; }
                public Leaf First { get; set; }
                public List<Leaf> Rest { get; set; }
            }
            public class Leaf : Entity<int> { }
            """);

        // Totals has no Entity base and Hidden is internal, so neither one is listed.
        Assert.Equal(new[] { "M.Base", "M.Leaf", "M.Node" }, entities.Select(e => e.EntityFullName).OrderBy(n => n));
        // Node's self-reference through Parent is dropped, and Leaf, reached through both First
        // and List<Leaf>, appears once.
        Assert.Equal(new[] { "M.Leaf" }, entities.Single(e => e.EntityFullName == "M.Node").AssociatedEntities);
    }
}
