using UnityEngine;

namespace VeldeTra.ProjectHolo.Network
{
    public class EHRollbackManager
    {
        public EHRollbackManager()
        {
            LastUpdatedFrame = 0;
        }

        public bool RequiresRollback(byte PlayerId, int EndFrame, byte[] Inputs, out int RollbackFrame)
        {
            LastUpdatedFrame = EndFrame;

            int CurrentFrame;

            //Assume we only received one input
            int StartFrame = EndFrame - Inputs.Length + 1;

            var Controller = EHGameInstance.Instance.GameState.GetPlayerControllerByIndex(PlayerId);

            for (int i = 0; i < Inputs.Length; ++i)
            {
                CurrentFrame = StartFrame + i;

                //Validate if our input is not the same
                if ((byte) Controller.GetTrueButtonInputAtFrame(CurrentFrame) != Inputs[i])
                {
                    //Return the frame we need to reload
                    RollbackFrame = CurrentFrame;
                    return true;
                }
            }

            RollbackFrame = 0;
            return false;
        }

        public void RollbackInputs(byte PlayerId, int EndFrame, int RollbackFrame, byte[] Inputs)
        {
            //Get the controller index we are going to rollback
            var RollbackController = EHGameInstance.Instance.GameState.GetPlayerControllerByIndex(PlayerId);

            //Assume we only received one input
            int StartFrame = EndFrame - Inputs.Length + 1;

            //Lets update our inputs first for our controller at that frame index
            for (int i = 0; i < Inputs.Length; ++i)
            {
                RollbackController.AssignTrueButtonInputAtFrame(StartFrame + i,
                    (EHBaseController.EButtonInput) Inputs[i]);
            }

            EHNetworkedGameMode NetworkedGameMode = (EHNetworkedGameMode) EHGameInstance.Instance.GameMode;

            //Get the current frame
            //Make sure you reload current frame.
            int CurrentFrame = EHGameInstance.Instance.GameState.r_CurrentFrame;

            //Assign the rest of the inputs to be the same as the last frame
            for (int i = EndFrame + 1; i <= CurrentFrame + 1; ++i)
            {
                RollbackController.AssignTrueButtonInputAtFrame(i, RollbackController.GetTrueButtonInputAtFrame(i - 1));
            }

            //Reset our game state back to where we are supposed to be.
            if (RollbackFrame + EHBaseController.InputButtonDelay < CurrentFrame)
            {
                NetworkedGameMode.ReloadStateAtFrame(RollbackFrame);

                while (EHGameInstance.Instance.GameState.r_CurrentFrame < CurrentFrame)
                {
                    NetworkedGameMode.UpdateGameFrame();
                }
            }

            NetworkedGameMode.ClearStatesAtFrame(EndFrame);
        }

        public void ClearSerializedStatesAtFrame(int Frame)
        {
            ((EHNetworkedGameMode)EHGameInstance.Instance.GameMode).ClearStatesAtFrame(Frame);
        }
        
        public static int LastUpdatedFrame;
    }
}
