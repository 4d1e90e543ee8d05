/*
 * After the base constructor loads the items, divides each probability by their sum so they add up
 * to 1; for example, 2, 1, 1 become 0.5, 0.25, 0.25. When the sum is zero the values stay as
 * loaded.
 */
using System.Xml;
using UnityEngine;


/// <summary>
/// Represents a Collection of Powerups
/// </summary>
public class PowerupsCollection : ItemCollection<PowerupItem> 
{
    public PowerupsCollection(XmlNode node) : base(node) 
    {
        float psum = 0;

        foreach (PowerupItem p in Items)
        {
            psum += p.Probability;
        }

        Debug.Log("Sum of powerups probabilities = " + psum);

        if (psum > 0)
        {
            // normalize probabilities
            foreach (PowerupItem p in Items)
            {
                p.Probability /= psum;
            }
        }
    }
}
