/*
 * A Unity component whose virtual Update and Main bodies are empty.
 */
using UnityEngine;

[System.Serializable]
public class StatsTextField : MonoBehaviour
{
    public StatsTextField()
    {
    }

    public virtual void  Update (  )  
    {
    }

    public virtual void  Main (  )  
    {
    }
}
