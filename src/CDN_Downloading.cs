/*
 * Shows download progress for the bundle manager. While enabled it listens to the manager's status
 * and progress events; if it is shown when bundles are not awaiting download, it closes after a
 * short delay. A finished download or update closes it and, on a manual forced init, opens
 * CDN_Success. An offline, failed-contact, bundle-error or skipped status closes it and opens
 * CDN_Failed under the same condition. _disableCallback lets only the first of these closings
 * happen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CDN_Downloading : View
{
    public EaseInEaseOutAnimator NPCAnimator;
    public tk2dClippedSprite MissionBarEmpty;
    public tk2dClippedSprite MissionBarFill;
    private bool _disableCallback = false;

    private void OnEnable()
    {
        // Subscribing in OnEnable and unsubscribing in OnDisable stops the static events from
        // calling into an inactive view.
        BundleManager.OnBundleManagerStatusChange += OnBundleStatusChange;
        BundleManager.OnBundleManagerProgress += OnProgressChange;
    }

    private void OnDisable()
    {
        BundleManager.OnBundleManagerStatusChange -= OnBundleStatusChange;
        BundleManager.OnBundleManagerProgress -= OnProgressChange;
    }

    protected override void OnShow()
    {
        _disableCallback = false;
        if (BundleManager.GetStatus() != BundleManager.BundlesStatus.NeedDownloading)
        {
            // Set before the delayed close so status events arriving meanwhile cannot close the
            // view a second time.
            _disableCallback = true;
            StartCoroutine(DelayedClose());
        }
        else if (NPCAnimator != null)
        {
            NPCAnimator.EaseIn();
        }
    }

    private void OnYesButton()
    {
    }

    private void OnNoButton()
    {
    }

    private void OnLaterButton()
    {
    }

    public override void OnBack()
    {
        return;//prevent back
    }

    public override void Close()
    {
        if (NPCAnimator != null)
        {
            NPCAnimator.EaseOut();
        }
        StartCoroutine(DelayedClose());
    }

    IEnumerator DelayedClose()
    {
        yield return new WaitForSeconds(0.05f);
        if (NPCAnimator != null)
        {
            NPCAnimator.gameObject.SetActive(false);
        }
        // Calls the base Close directly, since this class's Close would start the delay again.
        base.Close();
    }

    private void OnBundleStatusChange(BundleManager.BundlesStatus newStatus, BundleManager.BundlesStatus newOld)
    {
        if (_disableCallback)
        { 
            return;
        }

        // FinishedDownloading counts only when coming straight from NeedDownloading;
        // FinishedUpdating counts from any prior status.
        if ((newStatus == BundleManager.BundlesStatus.FinishedDownloading && newOld == BundleManager.BundlesStatus.NeedDownloading)
           || newStatus == BundleManager.BundlesStatus.FinishedUpdating)
        {
            _disableCallback = true;
            // Closes at once through the base, skipping the NPC ease-out.
            base.Close();
            if (BundleManager.IsManualForceInit())
            {
                ViewManager.Instance.ShowView("CDN_Success");
            }
        }
        else if (newStatus == BundleManager.BundlesStatus.Offline
            || newStatus == BundleManager.BundlesStatus.FailedToContactCDN
            || newStatus == BundleManager.BundlesStatus.ErrorDownloadingBundle
            || newStatus == BundleManager.BundlesStatus.DownloadingSkipped)
        {
            _disableCallback = true;
            base.Close();
            if (BundleManager.IsManualForceInit())
            {
                ViewManager.Instance.ShowView("CDN_Failed");
            }
        }
    }

    private void OnProgressChange(int currentFile, int MaxNumberFile, long TotalSizeDownloaded, long totalSizeToDownload)
    {
        // A zero total is treated as complete rather than divided; otherwise 250 of 1000 bytes
        // gives 0.25.
        if (totalSizeToDownload == 0)
        {
            SetProgressBarClip(1);
        }
        else
        {
            SetProgressBarClip(TotalSizeDownloaded / (float)totalSizeToDownload);
        }
    }

    void SetProgressBarClip(float ratio)
    {
        if (MissionBarEmpty != null && MissionBarFill != null)
        {
            // At ratio 0.25 the empty bar is clipped to start at a quarter and the fill to end
            // there, so the two meet at the progress point.
            MissionBarEmpty.clipBottomLeft = new Vector2(ratio, 0.0f);
            MissionBarFill.clipTopRight = new Vector2(ratio, 1.0f);
        }
    }
}
