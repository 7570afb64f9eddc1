// Stand-in for the Google VR SDK's controller state: IControllerProvider names it and nothing reads a member.
namespace Gvr.Internal
{
	class ControllerState
	{
	}
}
