/*
 * Reports how SDK initialization ended: success, success with a warning string, or failure.
 */
namespace Talratro
{
    public interface ISdkInitCallback
    {
        void OnSdkInitialized();
        void OnSdkInitializedWithWarning(string warning);
        void OnSdkFailed(string error);
    }
}
