/*
 * A floating score label grows to a peak size, eases back to a relaxed size, drifts upward and
 * fades out, then recycles itself. Init sets the text, colour and target scales from the score.
 * Update then runs three phases in order. First it grows toward the peak, then it shrinks toward
 * the relaxed scale for TimeShown seconds, then it lowers alpha until it reaches zero and the
 * object is recycled.
 */
using UnityEngine;

public class ScorePop : LevelObject
{
    public int MinScaleScore = 0;

    public int MinScale = 350;

    public int MaxScale = 600;

    public int MaxScaleScore = 100000;

    public float TimeShown  = 0.5f;

    public float LowestScore = 50f;
    public float HighestScore = 1000f;
    public Color LowerScoreColor = Color.blue;
    public Color HighestScoreColor = Color.red;

    private Color _cachedOriginalColor;

    private tk2dTextMesh _cachedTextMesh;

    private Vector3 _peekLocalScale;
    private Vector3 _relaxLocalScale;

    private Vector3 _relaxPosition;

    private float _shownForTime = 0f;

    private int _score = 0;

    protected override void Awake()
    {
        base.Awake();
        
        this._cachedTextMesh = gameObject.GetComponent<tk2dTextMesh>();
    }

    public void Init(int score, Vector3 position)
    {
        this._score = score;
        this._cachedTextMesh.text = score.ToString();
        // The colour fraction is clamped to 0..1; e.g. a score of 300 gives (300 - 50) / 1000 =
        // 0.25 of the way to the high colour.
        this._cachedTextMesh.color = Color.Lerp(this.LowerScoreColor, this.HighestScoreColor, Mathf.Clamp01((score - this.LowestScore) / this.HighestScore));
        this._cachedOriginalColor = this._cachedTextMesh.color;

        this.transform.position = position;
        // Shifts the label 20 units along negative world z from the given position.
        this.transform.Translate(0, 0, -20, Space.World);

        // Peak scale interpolates from MinScale to MaxScale by score; with the defaults, a score
        // of 50000 gives 350 + 0.5 * 250 = 475. Mathf.Lerp clamps, so higher scores stay at
        // MaxScale.
        this._peekLocalScale = Vector3.one * Mathf.Lerp(MinScale, MaxScale, (float)(_score - MinScaleScore) / (MaxScaleScore - MinScaleScore));
        this._relaxLocalScale = this._peekLocalScale * 0.75f;

        this._relaxPosition = transform.position;
        // The label drifts 0.25 units upward toward this point.
        this._relaxPosition.y += 0.25f;
    }

    public override void Reset()
    {
        base.Reset();
        // Restores the colour saved by Init, undoing the fade.
        this._cachedTextMesh.color = this._cachedOriginalColor;
        this.transform.localScale = Vector3.one;
        this._peekLocalScale = Vector3.one;
        this._relaxLocalScale = Vector3.one;
        this._shownForTime = 0f;

        this._score = 0;
    }

    void Update()
    {
        transform.position = Vector3.Lerp(transform.position, this._relaxPosition, 4f * Time.deltaTime);

        // The growth phase runs only before the display timer starts and while the scale is at
        // least one unit short of the peak; the exponential factor makes the easing independent of
        // frame rate.
        if (this._shownForTime == 0 && (this._peekLocalScale.x - transform.localScale.x) >= 1f)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, this._peekLocalScale, 1 - Mathf.Exp(-20 * Time.deltaTime));
        }
        else
        {
            if (this._shownForTime < TimeShown)
            {
                this._shownForTime += Time.deltaTime;
                transform.localScale = Vector3.Lerp(transform.localScale, this._relaxLocalScale, 4f * Time.deltaTime);
            }
            else
            {
                // Alpha falls by 3 per second, so a fully opaque label fades in about a third of a
                // second.
                if (this._cachedTextMesh.color.a > 0)
                {
                    this._cachedTextMesh.color = new Color(
                        this._cachedTextMesh.color.r,
                        this._cachedTextMesh.color.g,
                        this._cachedTextMesh.color.b,
                        this._cachedTextMesh.color.a - (Time.deltaTime * 3.0f)
                    );
                }
                else
                {
                    LevelManager.Instance.RecycleObject(this);
                }
            }
        }
    }
}
