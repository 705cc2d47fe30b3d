/*
 * Callback contract for code to run once a dialogue has finished.
 */
namespace GalraVio
{
    public interface IOnFinishDialogueHandler
    {
        void OnDialogueFinish();
    }
}
