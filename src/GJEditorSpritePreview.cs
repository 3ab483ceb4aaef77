/*
 * Publishes the last constructed instance as static me, and finds the exSprite component on its
 * game object on first read of spr, caching it.
 */
using UnityEngine;

[System.Serializable]
public class GJEditorSpritePreview : MonoBehaviour
{
	[System.NonSerialized]
	static public GJEditorSpritePreview me ;
   
    protected exSprite _spr;
    public virtual exSprite spr
    {
       get
       {
          if(_spr == null)
          {
             _spr = gameObject.GetComponent("exSprite") as exSprite;
          }
          
          return _spr;  
       }
    }
    
	public GJEditorSpritePreview ()
	{
		me = this;
	}
	
	protected virtual void Init ()
	{
	}

	
}
