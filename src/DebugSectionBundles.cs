/*
 * Debug menu section whose action fields trigger asset bundle work. OnValueChanged receives the
 * reflected field of the triggered action and matches its name against string literals, so a field
 * rename needs the matching case string renamed too. The four bundle actions go through
 * CheckDownloadBundle, which asks BundleManager to download only bundles that are in the potential
 * master list and not yet downloaded. The field WheelOfSmekandSmek maps to the bundle name
 * "WheelOfSmek", so field and bundle names need not agree.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class DebugSectionBundles : DebugSection
{
    [DebugAction]
    public Action World2Bundle;
    
    [DebugAction]
    public Action World3Bundle;

    [DebugAction]
    public Action World4Bundle;

    [DebugAction]
    public Action WheelOfSmekandSmek;

    [DebugAction]
    public Action ForceMaterialUpdate;
    
    [DebugAction]
    public Action ForceAutoDownloadUpdate;
    
    public override void OnValueChanged(FieldInfo fieldInfo)
    {
        // A name with no matching case is ignored without any message.
        switch (fieldInfo.Name)
        {
            case "World2Bundle":
                CheckDownloadBundle("World2");
                break;
            case "World3Bundle":
                CheckDownloadBundle("World3");
                break;
            case "World4Bundle":
                CheckDownloadBundle("World4");
                break;
            case "WheelOfSmekandSmek":
                CheckDownloadBundle("WheelOfSmek");
                break;
            case "ForceMaterialUpdate":
                BundleManager.UpdateAllLoadedMaterial();
                break;

            case "ForceAutoDownloadUpdate":
                BundleManager.ForceInit();
                break;
        }
    }   

    /// <summary>
    /// Returns early when the name is empty, the potential list is null or empty, the name is not
    /// in that list, or it is already downloaded. For example, "World3" in both lists causes no
    /// download call.
    /// </summary>
    private void CheckDownloadBundle(string bundleName)
    {
        if (string.IsNullOrEmpty(bundleName))
        {
            return;
        }

        string[] allPotentialBundles = BundleManager.DEBUG_GetAllPotentialMasterBundleList();

        if (allPotentialBundles == null || (allPotentialBundles.Length == 0))
        {
            return;
        }

        // The array is copied into a List only so Contains can be used for the membership test.
        List<string> bundleList = new List<string>(allPotentialBundles);
        if (!bundleList.Contains(bundleName))
        {
            return;
        }

        string[] downloaded = BundleManager.DEBUG_GetAllDownloadedMasterBundleList();
        // A null downloaded list counts as nothing downloaded, so the download still goes ahead.
        if (downloaded != null)
        {
            for (int i = 0; i < downloaded.Length; i++)
            {
                if (downloaded[i] == bundleName)
                {
                    return;
                }
            }
        }

        BundleManager.DownloadBundle(bundleName);
    }
}
