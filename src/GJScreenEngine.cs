using UnityEngine;


/// <summary>
/// Base for screen logic; subclasses override Update and react to objects being moved.
/// </summary>
[System.Serializable]
public class GJScreenEngine  {

    

	// Use this for initialization
	public GJScreenEngine ()
	{
        
	}
	
	// Update is called once per frame
	public virtual void Update ()
    {
		
	}
    //-------------------------------------
    
    public virtual void OnGameObjectMoved(GJGameObject obj, float old_x, float old_y)
    {
    }

 }
