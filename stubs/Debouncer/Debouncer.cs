// Stands in for the Debouncer helper: holds a timer of the given priority on the creating
// thread's dispatcher (JaldaVo only creates it).
using System.Windows.Threading;

namespace ValneNo
{
    public class Debouncer
    {
        private readonly DispatcherTimer _timer;

        public Debouncer(DispatcherPriority priority)
        {
            _timer = new DispatcherTimer(priority);
        }
    }
}
