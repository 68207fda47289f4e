/*
 * Click target placed over one board tile that passes on only the action the tutorial expects: a
 * left click for code 0, a right click for code 1, or, for codes 2 to 4, a left click while item
 * 0, 1 or 2 is chosen, which calls checkItem(0). After acting it smokes the tile again and
 * destroys itself, and that lets InteractiveTutorialScript see the step as done.
 */
using UnityEngine;

public class TutorialTileScript : MonoBehaviour {
	
	TileScript tile;
	int valid;
	ItemHandlerScript itemHandler;
	
	public void init(TileScript tile, int valid)
	{
		this.tile = tile;
		this.valid = valid;
		transform.position = tile.transform.position;
	}

	public void setItemHandler(ItemHandlerScript itemHandler)
	{
		this.itemHandler = itemHandler;
	}
	
	void OnMouseOver()//having a bool wont work because of tile scripts' onmouse* methods
	{
		if(valid == 0)
		{
			if(Input.GetMouseButtonDown(0))
			{
				tile.onLMB();
				tile.smoked = true;
				Destroy(gameObject);
			}
		}
		else if(valid == 1)
		{
			if(Input.GetMouseButtonDown(1))
			{
				tile.onRMB();
				tile.smoked = true;
				Destroy(gameObject);
			}
		}
		else if(valid == 2)
		{
			// itemHandler is set only through setItemHandler, which the tutorial calls for codes
			// above 1, so it must be set before these branches run.
			if(itemHandler.itemChosen == 0)
			{
				if(Input.GetMouseButtonDown(0))
				{
					tile.checkItem(0);
					tile.smoked = true;
					Destroy(gameObject);
				}
			}
		}
		else if(valid == 3)
		{
			if(itemHandler.itemChosen == 1)
			{
				if(Input.GetMouseButtonDown(0))
				{
					tile.checkItem(0);
					tile.smoked = true;
					Destroy(gameObject);
				}
			}
		}
		else
		{
			if(valid == 4)
			{
				if(itemHandler.itemChosen == 2)
				{
					if(Input.GetMouseButtonDown(0))
					{
						tile.checkItem(0);
						tile.smoked = true;
						Destroy(gameObject);
					}
				}
			}
		}
	}
}
