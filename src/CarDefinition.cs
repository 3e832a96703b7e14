/*
 * A serializable vehicle entry for the Inspector, holding its prefab, price, purchase flag and
 * display data.
 */
using UnityEngine;

[System.Serializable]
public class CarDefinition
{
    public GameObject prefab;    
    public bool canDestroyTrains;
    public string name;
    public int cost;
    public bool wasBought;
    public Sprite sprite;  
    public Color destroyColor;
}
