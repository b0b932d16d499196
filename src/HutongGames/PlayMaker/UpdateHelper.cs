/*
 * Exposes a static SetDirty hook for an Fsm; its body does nothing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker {
    public class UpdateHelper {
        public UpdateHelper() {
        }
        public static void SetDirty(Fsm fsm) {
        }
    }
}
