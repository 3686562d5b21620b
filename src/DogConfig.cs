/*
 * Data record for one dog, deserialized from CatTable.json by GameConfig under its dog ID; Next
 * names the following dog or "None".
 */
using System;
public class DogConfig
{
    public string Name;
    public string LocalName;
    public int LocalInfo;
    public int Level;
    public int Type;
    public string Next;
    public string ShopUnlock;
    public string ShopFree;
    public string Shop10Per;
    public float Speed;
    public int Exp;
    public double Profit;
    public double BaseCost;
    public string ShareBackground;
}
