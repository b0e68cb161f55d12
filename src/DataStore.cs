using System.Collections;
using UnityEngine;

/// <summary>
/// Hashtable stores keys and values as object, so readers must cast what they take out.
/// </summary>
public class DataStore : MonoBehaviour
{
    public Hashtable data = new Hashtable();
    
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
