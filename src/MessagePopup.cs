/*
 * Fills a popup with a title and body and sizes its scroll area to the body's estimated height.
 */
using UnityEngine;

public class MessagePopup : View
{    
    public tk2dUIScrollableArea ScrollableArea;
    public tk2dTextMesh Message;
    public tk2dTextMesh Title;

    public void SetMessage(string title, string message)
    {
        Title.maxChars = title.Length;
        Title.text = title;
        Message.maxChars = message.Length;
        Message.text = message;
        // Extents are half the bounds size, so doubling them gives the full estimated height as
        // the scroll length.
        ScrollableArea.ContentLength = Message.GetEstimatedMeshBoundsForString(message).extents.y * 2;
    }
}
