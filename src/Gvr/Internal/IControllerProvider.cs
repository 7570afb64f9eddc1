/*
 * Sources that fill a ControllerState and react to pause and resume.
 */
namespace Gvr.Internal
{
    internal interface IControllerProvider
    {
        void OnPause();
        void OnResume();
        void ReadState(ControllerState outState);
    }
}
