// Stands in for the Debouncer helper: its constructor taking a dispatcher priority (JaldaVo only
// creates it).
using System.Windows.Threading;

namespace ValneNo
{
    public class Debouncer
    {
        public Debouncer(DispatcherPriority priority)
        {
        }
    }
}
