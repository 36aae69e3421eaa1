/*
 * Adds a step value to a task item, saves it as a TaskStep XML attribute, and shows it as the
 * state text while the task is running or has failed. Assigning a different step raises
 * TaskStepChanged, refreshes the state text, resets any progress already reported to zero, and
 * clears a flag. The first progress report after that sets the flag again and refreshes the state
 * text once more before passing the report on.
 */
using System;
using System.Xml;

namespace MobileTrans {
    /// <summary>
    /// The self-referencing constraint lets this be cast to TaskType, so step-change handlers
    /// receive the concrete task class.
    /// </summary>
    public abstract class MultiStepTaskItem<TaskType, TaskStepType> : TaskItem
        where TaskType : MultiStepTaskItem<TaskType, TaskStepType>
    {
        protected TaskStepType taskStep;
        /// <summary>
        /// False from each step change until the next progress report comes through the override
        /// below; NewStepProgressChanged exposes it.
        /// </summary>
        private bool newStepProgressChanged;

        public MultiStepTaskItem(string name,string taskType)
            : base(name,taskType)
        {
        }

        public MultiStepTaskItem(XmlElement node)
            : base(node)
        {
        }

        public TaskStepType TaskStep
        {
            get
            {
                return taskStep;
            }
            protected set
            {
                // Assigning the step the task already has does nothing: no events are raised and
                // the flag keeps its value.
                if( !value.Equals(taskStep) )
                {
                    TaskStepType oldStep = taskStep;
                    taskStep = value;
                    OnStepChanged(new TaskStepChangedEventArgs<TaskType, TaskStepType>((TaskType)this, oldStep, value));

                    newStepProgressChanged = false;
                }
            }
        }

        public override string StateText
        {
            get
            {
                // A non-empty saved state text takes priority over the step name in every state.
                if( !string.IsNullOrEmpty(saveStateText) )
                {
                    return base.StateText;
                }
                switch(State)
                {
                    case TaskState.Running:
                    case TaskState.Failed:
                        return taskStep.ToString();
                }
                return base.StateText;
            }
        }

        public bool NewStepProgressChanged
        {
            get { return newStepProgressChanged; }
        }

        public event TaskStepChangedEventHandler<TaskType, TaskStepType> TaskStepChanged;

        public override bool Load(XmlElement node)
        {
            bool ret = base.Load(node);
            // Enum.Parse throws when the attribute is missing or names no member, so TaskStepType
            // must be an enum and a TaskStep attribute is required.
            taskStep = (TaskStepType)Enum.Parse(typeof(TaskStepType), node.GetAttribute("TaskStep"));
            return ret;
        }

        public override bool Save(XmlElement node)
        {
            bool ret = base.Save(node);
            node.SetAttribute("TaskStep", taskStep.ToString());
            return ret;
        }

        protected virtual void OnStepChanged(TaskStepChangedEventArgs<TaskType, TaskStepType> e)
        {
            var h = TaskStepChanged;
            if( h != null )
            {
                h(this, e);
            }
            OnStateTextChanged(new TaskEventArgs(this));
            if( ProgressPercentage > 0 )
            {
                // The base method is called directly so this zero reset does not go through the
                // override and does not set the flag.
                base.OnProgressChanged(new CancelableTaskProgressChangedEventArgs(0, null));
            }
        }

        protected override void OnProgressChanged(CancelableTaskProgressChangedEventArgs e)
        {
            if( !newStepProgressChanged )
            {
                // Reset.
                // Ensure that on progress changed after step changed.
                newStepProgressChanged = true;
                OnStateTextChanged(new TaskEventArgs(this));
            }
            base.OnProgressChanged(e);
        }
    }
}
