/*
 * Limits how many conversion tasks run at once while the task manager passes scheduling events to
 * OnSchedule. The running count is never stored; it is recounted from the manager's task list on
 * every check. A start request for a conversion task starts it only below the limit. Finish,
 * state-change and policy-change events fill any free slots from waiting conversion tasks.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN;
using ZALRELIN.Configuration;

namespace MobileTrans
{


    /// <summary>
    /// 转换任务的调度器，限制同时运行的转换任务数量
    /// </summary>
    public class ConversionTaskScheduler : TaskScheduler
    {
        public ConversionTaskScheduler()
        {
            // The limit comes from application configuration when the instance is built.
            this.maxParallelTaskCount = ZalrelinConfig.AppConfig.Converter.MaxSimultaneousTasks;
        }

        /// <summary>
        /// The shared instance reads its limit from configuration when the type is first used.
        /// </summary>
        public static readonly ConversionTaskScheduler Instance = new ConversionTaskScheduler();

        int maxParallelTaskCount = 1;
        /// <summary>
        /// 最大并行任务数
        /// </summary>
        public int MaxParallelTaskCount
        {
            get
            {
                return this.maxParallelTaskCount;
            }

            set
            {
                if (value != this.maxParallelTaskCount)
                {
                    int oldValue = this.maxParallelTaskCount;
                    this.maxParallelTaskCount = value;

                    // Only a raised limit triggers a pass, since that is when waiting tasks can
                    // start. A lowered limit stops no running task and just blocks new starts
                    // until the running count falls below it.
                    if (value > oldValue) // 当值增大时，使用新的值，执行调度工作
                    {
                        if (this.TaskManager != null)
                        {
                            // 启动调度
                            this.TaskManager.DoSchedule(null, TaskScheduleReason.SchedulePolicyChange);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 当前正在工作的转换任务量
        /// </summary>
        public int WorkingConversionTaskCount
        {
            get
            {
                return GetWorkingConversionTaskCount();
            }
        }

        public int GetWorkingConversionTaskCount()
        {
            int count = 0;
            if (this.TaskManager != null)
            {
                count = this.TaskManager.Tasks.CountThat(delegate(TaskItem task0)
                {
                    // Tasks of other kinds and waiting conversion tasks do not use up the limit.
                    return task0 is ConversionTaskItem && task0.State == TaskState.Running; // 所有运行中的转换器的任务
                });
            }
            return count;
        }

        bool CanStartMoreTasks()
        {
            var count = GetWorkingConversionTaskCount();
            return (count < this.maxParallelTaskCount);
        }

        protected override void OnSchedule(TaskScheduleEventArgs e)
        {
            switch (e.Reason)
            {
                case TaskScheduleReason.TaskRequest:
                    {
                        if (e.TaskItem is ConversionTaskItem)
                        {
                            if (CanStartMoreTasks())
                            {
                                e.TaskItem.DoScheduleStart();
                            }
                            // The request is marked handled even when the limit is reached. The
                            // task then stays unstarted until a later pass starts it.
                            e.Handled = true;
                        }
                    }
                    break;
                case TaskScheduleReason.TaskFinish:
                case TaskScheduleReason.TaskStateChange:
                case TaskScheduleReason.SchedulePolicyChange:
                    {
                        if (CanStartMoreTasks()) // 还未饱和，则继续安排
                        {
                            // The loop works over a copy rather than the live collection while it
                            // starts tasks.
                            var taskList = this.TaskManager.Tasks.CopyTo();
                            foreach (var task0 in taskList)
                            {
                                var convTask = task0 as ConversionTaskItem;
                                if (convTask != null)
                                {
                                    // The task that raised the event is skipped.
                                    if (convTask != e.TaskItem) // 跳过自己
                                    {
                                        if (convTask.State == TaskState.Waiting) // 发现一个正在等待执行的任务，且自己不是这个任务，则启动该任务
                                        {
                                            if (CanStartMoreTasks())
                                            {
                                                convTask.DoScheduleStart();

                                                // The count is taken again after each start. With a
                                                // limit of 2 and one task running, one start makes
                                                // the count 2, and the loop stops.
                                                if (!CanStartMoreTasks()) // 已经饱和，再也不能启动了，则终止循环
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;

                // Other reasons are left to the base scheduling.
                default:
                    break;
            }

        }
    }
}
