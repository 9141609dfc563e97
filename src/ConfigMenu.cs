using UnityEngine;

/// <summary>
/// Menu with no behaviour of its own beyond MenuBehaviour.
/// </summary>
public class ConfigMenu : MenuBehaviour
{
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
