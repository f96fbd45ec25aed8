using UnityEngine;




/// <summary>
/// This class changes the sprites sorting order after their position in Y
/// Requires the object to have a Renderer
/// </summary>
public class YSortOrder : MonoBehaviour 
{	
	#region public members

	public bool keepBase;

	#endregion
    
    #region private members

    private Renderer myRenderer;
    private int initialSortingOrder;

	#endregion
	
	#region standard mono
    
    void Awake()
    {
        myRenderer = gameObject.GetComponent<Renderer>();
        // Captured once in Awake, so editing sortingOrder later at runtime is overwritten by
        // Update.
        initialSortingOrder = myRenderer.sortingOrder;
    }
    
    void Update () 
	{ 
        // Lower Y gives a higher order, so lower sprites draw in front; y = 1.5 with height 0.4
        // gives round(-150 + 0.2) = -150.
        myRenderer.sortingOrder = Mathf.RoundToInt(transform.position.y * -100 + myRenderer.bounds.size.y / 2);

        if (keepBase)
            myRenderer.sortingOrder += initialSortingOrder;


    }
	
	#endregion
	
} //end YSortOrder
