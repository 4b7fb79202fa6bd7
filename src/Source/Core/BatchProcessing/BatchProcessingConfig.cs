/*
 * Builds the list of configured batch task types from an XML configuration file. The constructor
 * selects every task node, and each node becomes one TaskConfigElement whose constructor reads the
 * node's attributes into properties that are set only there. TasksConfigElement keeps the elements
 * in the order they were added and offers them only for enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welririx.Core.Reports;

namespace Welririx.Core.ConfigurationNew.Derived.BatchProcessing
{
    /// <summary>The BATCHPROCESSING configuration: the task types the batch manager offers.</summary>
    public class BatchProcessingConfig
    {
        /// <summary>Which task calendar a task type serves; None: not a calendar task.</summary>
        public enum UseCalendarType { None = 0, Billing = 1, All = -1 }

        public BatchProcessingConfig(string path)
        {
            ConfigFileReader reader = new ConfigFileReader(path);
            reader.SelectNodes("/configuration/tasks/task");
            Tasks = new TasksConfigElement();
            for (int i = 0; i < reader.Count; i++)
                Tasks.Add(new TaskConfigElement(reader[i]));
        }

        public TasksConfigElement Tasks { get; private set; }
    }

    public class TasksConfigElement : IEnumerable
    {
        /// <summary>
        /// Filled only through the internal Add, called by BatchProcessingConfig's constructor. Two
        /// task types with the same name are both kept.
        /// </summary>
        private readonly List<TaskConfigElement> tasks = new List<TaskConfigElement>();

        internal void Add(TaskConfigElement task)
        {
            tasks.Add(task);
        }

        public IEnumerator GetEnumerator()
        {
            return tasks.GetEnumerator();
        }
    }

    /// <summary>A task type: its name, its class (moniker) and type, its condition applet and licence.</summary>
    public class TaskConfigElement
    {
        internal TaskConfigElement(ConfigFileNode node)
        {
            Name = node.GetAttribute("name");
            Moniker = node.GetAttribute("moniker");
            // taskType must hold an integer. A missing or non-numeric attribute makes int.Parse
            // throw, and the exception leaves the constructor, so the whole configuration fails to
            // load.
            TaskType = int.Parse(node.GetAttribute("taskType"));
            // The boolean attributes count only the exact text true; any other text, including
            // True, reads as false.
            TaskRepeat = node.GetAttribute("taskRepeat") == "true";
            UccApplet = node.GetAttribute("uccApplet");
            License = node.GetAttribute("license");
            ExcludedLicense = node.GetAttribute("excludedLicense");
            string calendar = node.GetAttribute("useCalendarType");
            // An empty or missing useCalendarType means None. Any other text goes to Enum.Parse,
            // which is case-sensitive. It accepts a member name such as Billing or a number such
            // as -1, which gives All, and throws on anything else.
            UseCalendarType = string.IsNullOrEmpty(calendar) ? BatchProcessingConfig.UseCalendarType.None
                : (BatchProcessingConfig.UseCalendarType)Enum.Parse(typeof(BatchProcessingConfig.UseCalendarType), calendar);
            RunViewerMoniker = node.GetAttribute("runViewerMoniker");
            uccAppletModifiedForTaskCalendar = node.GetAttribute("uccAppletModifiedForTaskCalendar") == "true";
            uccScheduleDate = node.GetAttribute("uccScheduleDate");
        }

        public string Name { get; private set; }
        public string Moniker { get; private set; }
        public int TaskType { get; private set; }
        public bool TaskRepeat { get; private set; }
        public string UccApplet { get; private set; }
        public string License { get; private set; }
        public string ExcludedLicense { get; private set; }
        public BatchProcessingConfig.UseCalendarType UseCalendarType { get; private set; }
        public string RunViewerMoniker { get; private set; }
        public bool uccAppletModifiedForTaskCalendar { get; private set; }
        public string uccScheduleDate { get; private set; }
    }
}
