/*
 * Serializable holder of a single public integer id.
 */
using System;

[Serializable]
public class OrderItemModel
{
    public int id;

    /// <summary>
    /// Leaves id at zero.
    /// </summary>
    public OrderItemModel() { }
    public OrderItemModel(int id) { this.id = id; }
}
