/*
 * Builds a GDECustomData record from the given key and keeps it for subclasses.
 */
using UnityEngine;

public class CustomDataController : MonoBehaviour
{
	protected GameDataEditor.GDECustomData _data;

    public void LoadData(string data_key)
    {
        _data = new GameDataEditor.GDECustomData(data_key);        
    }
}
