/*
 * Serializable id-to-price row with an empty parameterless constructor.
 */
using System;

[Serializable]
public class TraderAcornPrice
{
    public int id;
    public int price;
    
    public TraderAcornPrice()
    {
    }
}
