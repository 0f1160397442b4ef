/*
 * A serializable abstract base for upgrade tree nodes that carries only a price.
 */
using System;

[Serializable]
public abstract class UpgradeTreeNode
{
    public int price;
}
