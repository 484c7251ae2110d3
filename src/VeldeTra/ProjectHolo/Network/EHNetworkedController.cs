using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace VeldeTra.ProjectHolo.Network
{
    public class EHNetworkedController : EHBaseController
    {
        private int LastUpdatedFrame = -1;

        private EHBaseController.EButtonInput LastUpdatedInput;

        public override void TickInput()
        {
            if (LastUpdatedFrame >= CurrentFrame)
                return;

            //Update our frame in our sync manager
            AssignTrueButtonInputAtFrame(CurrentFrame, LastUpdatedInput);
        }

        public void AssignSyncedInputFromNetwork(int GameFrame, EHBaseController.EButtonInput ButtonInput)
        {
            AssignTrueButtonInputAtFrame(GameFrame, ButtonInput);

            //If this is not a more updated input, we dont need to validate it.
            if (LastUpdatedFrame >= GameFrame)
                return;

            if (ButtonInput != LastUpdatedInput)
            {
                EHDebugUI.Instance.PrintMessage("Updating Input " + ButtonInput.ToString() + " Frame: " + GameFrame.ToString(), 1f);
            }

            LastUpdatedFrame = GameFrame;
            LastUpdatedInput = ButtonInput;

            //Update all the frames from the last update to the current, so we don't have a small lag spike because of input delay.
            int FramesToUpdate = CurrentFrame - GameFrame;

            for (int i = 0; i < FramesToUpdate; ++i)
            {
                AssignTrueButtonInputAtFrame(GameFrame + i, ButtonInput);
            }
        }


    }
}
