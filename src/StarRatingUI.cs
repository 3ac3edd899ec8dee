/*
 * Shows a rating as stars: setting StarRating fills the first N entries of Stars and empties the
 * rest, e.g. 2 gives full, full, empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarRatingUI : MonoBehaviour
{
	private int	_starRating;

	public List<StarUI> Stars = new List<StarUI>();

	public int StarRating
	{
		get 
		{
			return _starRating;
		}
		
		set 
		{
			_starRating = value;

			for(int i = 0; i < Stars.Count; ++i)
			{
				bool enable = _starRating >= (i + 1);
				Stars[i].StarEnabled = enable;
			}
		}
	}
}
