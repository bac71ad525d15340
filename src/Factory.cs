using System;
using UnityEngine;

/// <summary>
/// A building that makes goods: every ProductionIntervalInSeconds of game time one of its product
/// joins its Goods inventory, for as long as the inventory has room.
/// </summary>
public class Factory : Buildable
{
    public Actor ProductPrefab;
    public float ProductionIntervalInSeconds = 60f;

    private EventScheduler.EventHandle m_production;

    public bool IsProductionActive { get { return m_production.IsValid(); } }

    /// <summary>
    /// The game time left until the next product; zero while nothing is being made.
    /// </summary>
    public TimeSpan NextProductionDelay { get { return m_production.TimeRemaining; } }

    public override void OnBeginPlay(Player player)
    {
        base.OnBeginPlay(player);
        startProduction();
    }

    private Inventory goods
    {
        get { return (Actor.Inventories != null) ? Actor.Inventories.GetInventoryById(Inventory.Id.Goods) : null; }
    }

    private void startProduction()
    {
        Inventory inventory = goods;
        if (ProductPrefab != null && !IsProductionActive && inventory != null && inventory.RemainingCapacity() > 0)
        {
            m_production = EventScheduler.Instance.AddEvent(TimeSpan.FromSeconds(ProductionIntervalInSeconds), Actor, produce);
        }
    }

    private void produce(object param)
    {
        m_production.Clear();
        Actor product = Actor.Create(new ActorSpec(ProductPrefab), null);
        if (product != null)
        {
            product.OnReady(false);
            if (!product.ChangeInventoryLocation(new InventoryLocation(goods, -1)))
            {
                Debug.LogError("No room in " + this + " for " + product);
                product.Destroy();
            }
        }
        startProduction();
    }
}
