/*
 * Thin wrapper around one TaskList created in each constructor: TargetComputer reads and writes
 * the list's own setting, and Tasks hands out that same list, so changes through either reach the
 * same object.
 */
namespace TaskSchedulerXP
{
    public class Scheduler
    {
        private readonly TaskList tasks;

        public Scheduler()
        {
            tasks = new TaskList();
        }   
    
        public Scheduler(string computer)
        {
            tasks = new TaskList();
            TargetComputer = computer;
        }

        public string TargetComputer
        {
            get
            {
                return tasks.TargetComputer;
            }
            set
            {
                tasks.TargetComputer = value;
            }
        }

        public TaskList Tasks
        {
            get
            {
                return tasks;
            }
        }
    }
}
