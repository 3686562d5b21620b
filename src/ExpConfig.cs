/*
 * One level's experience requirement, loaded from ExpTable.json keyed by level.
 */
using UnityEngine;
public class ExpConfig
{
    public int Exp;
}
