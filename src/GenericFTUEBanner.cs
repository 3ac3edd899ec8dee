/*
 * Banner with a title and a description whose background grows to fit the text. While enabled it
 * tints the HUD background material toward a fixed blue, and it restores the captured colour when
 * disabled.
 */
using UnityEngine;
using System.Collections;

public class GenericFTUEBanner : MonoBehaviour
{
  private  const float _kPadding = 20f;
  private	static readonly Color _kBackgroundColor = new Color(68f/255f, 77f/255f, 120f/255f);

	public tk2dTextMesh TitleTextMesh;
  public tk2dTextMesh DescriptionTextMesh;
  public tk2dBaseSprite FullScreenBackground;
  public tk2dSlicedSprite DescriptionBackgroundSprite;

	public string Title
  {
		get { return TitleTextMesh.text;}
		set { TitleTextMesh.text = value;}
  }
  public string Description 
  {
    get {
      return DescriptionTextMesh.text;
    }
    set {
			DescriptionTextMesh.text = value;
			// Commit rebuilds the text mesh now, so the mesh bounds read by the resize reflect the
			// new text.
			DescriptionTextMesh.Commit();

			ResizeBackgroundToMatchText();
    }
  }
  
  private Material _backgroundMaterial;
	private	Color _originalColor = Color.white;
	void Awake()
	{
		HideFullScreenBackground();
	}

	public void ShowFullScreenBackground()
	{
		FullScreenBackground.gameObject.SetActive(true);
	}

	public void HideFullScreenBackground()
	{
		FullScreenBackground.gameObject.SetActive(false);
	}

  void OnEnable()
  {
    // The material and its current colour are captured on every enable, so OnDisable can put back
    // exactly that colour.
    _backgroundMaterial = GameHUD.Instance.Background.renderer.material;
    _originalColor = _backgroundMaterial.GetColor("_Color");

		StartCoroutine(SetBackgroundColor(_originalColor, _kBackgroundColor));
		GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.None, false);
  }

  void OnDisable()
  {
    _backgroundMaterial.SetColor("_Color", _originalColor);
  }

	private void ResizeBackgroundToMatchText()
  {
		MeshFilter meshFilter = DescriptionTextMesh.GetComponent<MeshFilter>();
		if(meshFilter!=null && meshFilter.sharedMesh!=null)
		{
			Bounds textBounds = meshFilter.sharedMesh.bounds;
			Vector2 backgroundDimensions = DescriptionBackgroundSprite.dimensions;
			// Only the height changes: twice the text's half-height plus 20 padding. For example,
			// text 60 units tall gives a background 80 units tall, and the width is kept.
			backgroundDimensions.y = textBounds.extents.y * 2 + _kPadding;
			DescriptionBackgroundSprite.dimensions = backgroundDimensions;
		}
  }

	private IEnumerator SetBackgroundColor(Color oldColor, Color newColor)
	{
		float duration = 0.5f;
		
		float elapsedTime =0;
		float ratio = 0;

		while(elapsedTime < duration)
		{
			// The coroutine yields before the first update, and Color.Lerp clamps the ratio, so
			// the last frame lands exactly on the new colour after about 0.5 s of unscaled time.
			yield return null;
			elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
			ratio = (elapsedTime) / duration;
			_backgroundMaterial.SetColor("_Color",Color.Lerp(oldColor, newColor, ratio));
		}
	}
}
