/*
 * Reads every EntityMetadataAttribute on the running assembly and prints one line per attribute,
 * with the associated entities and methods comma-joined. The Shop types below form a small model
 * of entities, aggregate roots and one plain class.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using EvneNor.Extensions.CodeAnalysis.Attributes;

foreach (var m in Assembly.GetExecutingAssembly().GetCustomAttributes<EntityMetadataAttribute>())
{
    Console.WriteLine(
        $"{m.EntityFullName} aggregateRoot={m.IsAggregateRoot} associated=[{string.Join(", ", m.AssociatedEntities)}] methods=[{string.Join(", ", m.Methods)}]");
}

namespace Shop
{
    /// <summary>
    /// Roslyn gives Entity&lt;TKey&gt; the Name "Entity", so any class deriving from it, directly
    /// or through other classes, passes IsEntity.
    /// </summary>
    public abstract class Entity<TKey>
    {
        public TKey Id { get; set; } = default!;
    }

    public interface IAggregateRoot { }

    public class Customer : Entity<int>, IAggregateRoot
    {
        public string Name { get; set; } = "";
    }

    public class Order : Entity<int>, IAggregateRoot
    {
        private Customer _customer;
        public List<OrderItem> Items { get; } = new();

        public Order(Customer customer) => _customer = customer;

        public void AddItem(string product, int quantity) => Items.Add(new OrderItem { Product = product, Quantity = quantity });
    }

    public class OrderItem : Entity<int>
    {
        public string Product { get; set; } = "";
        public int Quantity { get; set; }
    }

    /// <summary>
    /// This class has no Entity base, so IsEntity returns false for it.
    /// </summary>
    public class OrderTotals
    {
        public decimal Sum { get; set; }
    }
}
