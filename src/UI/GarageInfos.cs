/*
 * Rebuilds a flat list of garage entries from either the glove or the vehicle configs, chosen by
 * GaragePanel.garagePanelType. Each entry is marked owned when PlayerData has a bought record for
 * its id, and affordable according to the player's gold.
 */
using System.Collections.Generic;
using ClientCore;
using UnityEngine;

// The garage's list for the current tab: the bikes, or the gloves, each owned or affordable or not.
public class GarageInfos : MonoBehaviour
{
    // One entry of the list.
    public class Item
    {
        public int id;
        public int price;
        public bool owned;
        public bool affordable;
    }

    public static GarageInfos instance
    {
        get { return TSingletonn<GarageInfos>.Instance; }
    }

    public List<Item> items = new List<Item>();

    public void RefreshGarageInfos()
    {
        // The list is cleared first, so each call replaces it whole. Any tab type other than Glove
        // lists vehicles.
        items.Clear();
        if (GaragePanel.garagePanelType == GaragePanelType.Glove)
        {
            foreach (GloveCfgInfo glove in GloveManager.instance._gloveInfos)
            {
                Add(glove.id, glove.price, PlayerData.instance.GetBoughtGlove(glove.id) != null);
            }
        }
        else
        {
            foreach (VehicleCfgInfo cfg in VehicleManager.instance._vehicleInfos)
            {
                Add(cfg.id, cfg.gold, PlayerData.instance.GetBoughtVehicle(cfg.id) != null);
            }
        }
    }

    private void Add(int id, int price, bool owned)
    {
        Item item = new Item();
        item.id = id;
        item.price = price;
        item.owned = owned;
        // Owned entries are never affordable. Otherwise gold equal to the price counts, so 500
        // gold for a price of 500 gives true.
        item.affordable = !owned && PlayerData.instance.gold >= price;
        items.Add(item);
    }
}
