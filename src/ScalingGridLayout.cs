/*
 * Lays out items as cells that are square in pixels, using anchor fractions inside the rectangle
 * from MinAnchors to MaxAnchors. Up to four items go in one row. Five to ten are split into an
 * upper-half row and a lower-half row. Adding items parents them to Canvas and reruns the layout;
 * Clear destroys them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScalingGridLayout : MonoBehaviour
{
	public Transform Canvas;

	public List<GameObject> Items;

	public Alignment Align;

	public float Spacing = 0.025f;

	public Vector2 MinAnchors;
	public Vector2 MaxAnchors;

	

	// Use this for initialization
	void Start ()
	{
		AlignItems();
	}

	public void AddItem(GameObject item)
	{
		item.transform.parent = Canvas;
		Items.Add(item);
		AlignItems();
	}

	public void AddItems(GameObject[] items)
	{
		foreach (GameObject go in items)
		{
			go.transform.parent = Canvas;
			Items.Add(go);
		}
		AlignItems();
	}

	private void AlignItems()
	{
	    // With eleven or more items neither branch runs, so item positions are left unchanged.
	    if (Items.Count < 5)
	    {
	        SortInLine(Items, MinAnchors, MaxAnchors);
	    }
	    else if (Items.Count < 11)
	    {
	        // Mathf.RoundToInt rounds halves to even. So 5 items put 2 on top and 3 below, 7 put 4
	        // on top and 3 below, and 9 put 4 on top and 5 below.
	        int   first = Mathf.RoundToInt(Items.Count/2f);
	       
            SortInLine(Items.GetRange(0,first),
                                    new Vector2(MinAnchors.x, (MaxAnchors.y-MinAnchors.y)/2+MinAnchors.y),
                                    MaxAnchors);

            SortInLine(Items.GetRange(first, Items.Count - first),
                MinAnchors,
                new Vector2(MaxAnchors.x, MaxAnchors.y - (MaxAnchors.y - MinAnchors.y) / 2));
        }
	}

	public void Clear()
	{
		foreach (GameObject item in Items)
		{
			Destroy(item);
		}
		Items.Clear();
	}

	private void SortInLine(List<GameObject> items, Vector2 minLaneAnchors, Vector2 maxLaneAnchors)
	{
		float spacing = Spacing;						//The spacing in the scene size
		// The horizontal spacing is scaled by the screen aspect, so the vertical gap covers the
		// same number of pixels.
		float screenSpacing = Screen.width*Spacing/Screen.height; //The spacing in screen pixels

		// The lane width, minus one gap before, between and after each cell, is shared equally.
		// For example, a lane from 0 to 1 with 4 items gives (1 - 0.125) / 4 = 0.21875.
		float width = (maxLaneAnchors.x - minLaneAnchors.x - spacing * (items.Count + 1)) / items.Count;
        float height = (maxLaneAnchors.y - minLaneAnchors.y - screenSpacing * 2);

		//Check if the thing can scale in 2 dimensions. The smallest restriction is the size of the element
        if (width * Screen.width > height * Screen.height) //In screen pixels
        {
            width = height * Screen.height / Screen.width;
        }
        else
        {
            height = width * Screen.width / Screen.height;
        }

		//Calculate edge buffers
        float edgeSpacing = (maxLaneAnchors.x - minLaneAnchors.x - width * items.Count - spacing * (items.Count - 1))/2;
		// edgeSpacing is half the width left after the cells and the inner gaps, which centres the
		// row horizontally.
		for (int i = 0; i < items.Count; i++)
		{
		    RectTransform item = items[i].GetComponent<RectTransform>();
            item.anchorMin = new Vector2(minLaneAnchors.x + edgeSpacing + i * (width + spacing),
                (maxLaneAnchors.y - minLaneAnchors.y - height)/2+minLaneAnchors.y);
            item.anchorMax = new Vector2(minLaneAnchors.x + edgeSpacing + i * (width + spacing) + width,
                maxLaneAnchors.y-(maxLaneAnchors.y - minLaneAnchors.y - height) / 2);
		    // Zero offsets make each rect follow its anchors exactly.
		    item.offsetMin = new Vector2( 0,0);
		    item.offsetMax = new Vector2( 0,0);
            item.localScale = new Vector3(1,1,1);
            
		}
		
	}
}
