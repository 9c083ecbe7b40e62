// Stand-in for UnityEngine.EventSystems input modules (Unity UI): present on the EventSystem object; input itself is fed by the host.
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public class StandaloneInputModule : BaseInputModule
    {
    }
}
