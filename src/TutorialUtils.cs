/*
 * Stateless helpers for the tutorial match chain: membership and neighbour-colour tests for
 * growing it, a reset for dropping it, and a lookup of the power that a chain length earns.
 */
using System.Collections.Generic;

public class TutorialUtils {
    /// <summary>
    /// Undoes each Boov's highlight, colour change and pending power or item, then empties the list
    /// and clears the caller's latest pick.
    /// </summary>
    public static void ClearSelectedObjects(ref List<Boov> selectedObjs, ref Boov latestSelected) {
        for (int i = 0; i < selectedObjs.Count; i++) {
            ClearHighlightAndPowerTile(selectedObjs[i]);
        }
        selectedObjs.Clear();
        latestSelected = null;
    }

    static void ClearHighlightAndPowerTile(Boov boov) {
        boov.SetHighlight(false);
        boov.ResetColor();
        boov.NextPower = Boov.Powers.None;
        boov.TempItem = Boov.Items.None;
    }

    /// <summary>
    /// Compares references one by one, so the cost grows linearly with the chain length.
    /// </summary>
    public static bool IsNew(Boov obj, List<Boov> selectedObjs) {
        for (int i = 0; i < selectedObjs.Count; i++) {
            if (selectedObjs[i] == obj) return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the first selected Boov that is a neighbour and whose colour the Boov matches;
    /// returns null when nothing matches, including for an empty list.
    /// </summary>
    public static Boov GetNeighbourMatchingColor(Boov boov, List<Boov> selectedObjs) {
        if (selectedObjs.Count == 0) return null;
        for (int i = 0; i < selectedObjs.Count; i++) {
            if (LevelManager.Instance.IsNeighbour(selectedObjs[i], boov) && boov.MatchesColor(selectedObjs[i].Color)) {
                return selectedObjs[i];
            }
        }
        return null;
    }

    public static Boov.Powers GetSelectionPower(List<Boov> selectedObjs) {
        // A non-null override list replaces the default one. The first entry whose BoovCount
        // equals the chain length exactly wins; otherwise the result is None.
        var powers = LevelManager.Instance.PowersInMatchOverride == null ? LevelManager.Instance.PowersInMatch : LevelManager.Instance.PowersInMatchOverride;
        for (int i = 0; i < powers.Count; i++) {
            if (selectedObjs.Count == powers[i].BoovCount) {
                return powers[i].Power;
            }
        }
        return Boov.Powers.None;
    }
}
