/*
 * Slides text prompts across the screen one at a time. A prompt enters from beyond the left edge
 * of the UI camera's view, eases to the horizontal centre, waits, then eases off past the right
 * edge. Prompt shows the message at once if nothing is showing and otherwise queues it. Any queued
 * prompt makes the current one hide at once, and a prompt with a non-negative show time hides
 * after that time. When the last prompt has left, the object deactivates itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(tk2dTextMesh))]
public class InGamePrompter : MonoBehaviour 
{
    //******************************************************************************** Private members
    private GameObject _cachedGameObject;
    private Transform _cachedTransform;
    
    private tk2dTextMesh _cachedTextMesh;
    private MeshRenderer _cachedMeshRenderer;
    
    Vector3 _bottomLeft;
    Vector3 _topRight;

    Vector3 _showDestination;
    Vector3 _hideDestination;

    InGamePrompt _currentPrompt;
    float _currentPromptShownTime;

    Queue<InGamePrompt> _promptQueue = new Queue<InGamePrompt>();

    //******************************************************************************** Public members
    public float Speed = 10f;


    //******************************************************************************** Monobehaviour channels
    private void Awake()
    {
        _cachedGameObject = this.gameObject;
        _cachedTransform = _cachedGameObject.transform;

        _cachedTextMesh = _cachedGameObject.GetComponent<tk2dTextMesh>();
        _cachedMeshRenderer = _cachedGameObject.GetComponent<MeshRenderer>();

        // These are the world-space corners of the screen as seen by the UI camera, so Awake needs
        // LevelManager's UI camera to exist already.
        _bottomLeft = LevelManager.Instance.UICamera.ScreenToWorldPoint(Vector3.zero);
        _topRight = LevelManager.Instance.UICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

        // Only x changes while sliding; y and z stay where the object was placed.
        _showDestination = new Vector3(_bottomLeft.x + (_topRight.x - _bottomLeft.x) / 2, _cachedTransform.position.y, _cachedTransform.position.z);
        
        _cachedGameObject.SetActive(false);
    }

    private void Update()
    {
        // A negative ShowTime means no timeout, so such a prompt stays until it is hidden from
        // outside or another prompt is queued.
        if ((_currentPrompt != null && _currentPrompt.ShowTime >= 0 && _currentPromptShownTime > _currentPrompt.ShowTime) || _promptQueue.Count > 0)
        {
            _currentPrompt.Hide();
        }

        if (_currentPrompt != null)
        {
            // While entering, Lerp closes only a fraction of the remaining gap each frame. The
            // last 0.5 units are therefore snapped, so the motion does not trail off slowly.
            if (_cachedTransform.position.x < _showDestination.x)
            {
                _cachedTransform.position = Vector3.Lerp(_cachedTransform.position, _showDestination, Time.deltaTime * Speed);
                if (_cachedTransform.position.x > _showDestination.x - 0.5f)
                {
                    _cachedTransform.position = _showDestination;
                }
            }
            else if (_currentPrompt.ShouldBeHidden)
            {
                if (_cachedTransform.position.x < _hideDestination.x - 0.5f)
                {
                    // The target is past the hide point by half the distance already travelled, so
                    // the ease keeps its speed near the end instead of crawling.
                    _cachedTransform.position = Vector3.Lerp(_cachedTransform.position, _hideDestination + (_cachedTransform.position - _showDestination) / 2, Time.deltaTime * Speed);
                }
                else
                {
                    _currentPrompt.SetHidden();
                    _currentPrompt = null;
                    if (_promptQueue.Count > 0)
                    {
                        _currentPrompt = _promptQueue.Dequeue();
                        PrepareForPrompt(_currentPrompt);
                    }
                    else
                    {
                        _cachedGameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // Display time is counted only while the prompt sits at the centre and is not
                // hiding.
                _currentPromptShownTime += Time.deltaTime;
            }
        }
    }
    
    
    //******************************************************************************** Public channels
    public InGamePrompt Prompt(string message, float showTime = -1)
    {
        InGamePrompt newPrompt = new InGamePrompt(message, showTime);

        if (_currentPrompt == null)
        {
            _currentPrompt = newPrompt;
            PrepareForPrompt(newPrompt);
        }
        else
        {
            _promptQueue.Enqueue(newPrompt);
        }

        return newPrompt;
    }


    //******************************************************************************** Private channels
    private void PrepareForPrompt(InGamePrompt prompt)
    {
        if (!_cachedGameObject.activeSelf)
        {
            _cachedGameObject.SetActive(true);
        }

        _currentPromptShownTime = 0;
        _cachedTextMesh.text = prompt.Message;
        // Moves the text so its right edge sits one unit left of the screen, using the bounds of
        // the new message.
        _cachedTransform.Translate(_bottomLeft.x  - _cachedTransform.position.x - _cachedMeshRenderer.bounds.extents.x - 1, 0,0, Space.World);

        // The hide target puts the text's left edge two units past the right edge of the screen.
        _hideDestination = new Vector3(_topRight.x + _cachedMeshRenderer.bounds.extents.x + 2, _cachedTransform.position.y, _cachedTransform.position.z);
    }
}
