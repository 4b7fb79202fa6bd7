/*
 * Drives the batch processing page: a tree of servers, their top-level tasks and nested subtasks,
 * next to a swappable form area that shows an empty form, a server form, a task form or a subtask
 * form. Tree node ids are comma-joined paths such as Root, Root,Servers and
 * Root,Servers,<serverKey>, followed by task keys, and the token count decides which form a
 * selection opens and which children an expansion loads. Shared components created in
 * SetDefaultValues and kept in CompList (task, schedule, subtask link, server, server list) are
 * filled by the select handlers and written back by OnSaveInfo. OnSaveInfo dispatches on the
 * CurrentUCC state value, which is set whenever a form is swapped in. State values such as
 * CurrentState, ServerKey and control-id prefixes taken from ClientIDs carry context between
 * postback events. Condition and time schedule editors are hosted as child applets, and their
 * OnValidate results and TaskConfig are read during save.
 */
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.BatchManager;
using Welririx.Core.ConfigurationNew.Derived.BatchProcessing;
using Welririx.Core.ConfigurationNew.Derived.Welririx8;
using Welririx.Core.Data;
using Welririx.Resources; 
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System;
using System.ComponentModel;
using System.Security;
using System.IO;
using System.Collections;
using System.Security.Permissions;

namespace Welririx.Core.BatchProcessing
{
    /// <summary>
    /// Visual for Batch Processing Page.
    /// </summary>
    [SecurityPermission(SecurityAction.Demand)]
    public class BatchProcessingApplet : ChildVisualApplet
    {
        /// <summary>
        /// Tree node ids are comma-joined token paths built from these values. The root is Root,
        /// its single child is Root,Servers, and each server is Root,Servers,&lt;serverKey&gt;.
        /// Each top-level task appends its task key, and each subtask appends its child task key
        /// again. m_TreeID is the tree control id used in every tree command and when reading the
        /// posted tree state.
        /// </summary>
        private const string m_TreeID = "Tree";
        private const string m_RootID = "Root";
        private const string m_ServerID = "Servers";
        /// <summary>
        /// These are index positions inside a split node id. For Root,Servers,7,42,55, index 2
        /// gives the server key 7, which the ServerKey property uses. Index 3 gives the top-level
        /// task key 42, which LoadSubTask uses to reach the parent task's schedule.
        /// </summary>
        private const int m_Server_Level = 2;
        private const int m_Task_Level = 3;
        private const string m_AddState = "New";
        /// <summary>
        /// This value is stored under CurrentState when an existing record is opened from the tree.
        /// LoadTask, LoadSubTask and the save methods take their update branches only when
        /// CurrentState equals it. The add flows store the literal Add instead.
        /// </summary>
        private const string m_UpdateState = "Update";

        /// <summary>
        /// These are the ids under which SetDefaultValues registers the shared components in
        /// CompList and under which they are later fetched with GetByID. An id used for a lookup
        /// must match the one used at registration, or the lookup finds nothing.
        /// </summary>
        private const string m_Task = "Task";
        private const string m_TaskLog = "TaskLog";
        private const string m_Schedule = "Schedule";
        private const string m_ScheduleCollection = "ScheduleCollection";
        private const string m_Server = "Server";
        private const string m_ServerCollection = "ServerCollection";
        private const string m_SubBatchTask = "SubBatchTask";
        private const string m_SubBatchTaskCollection = "SubBatchTaskCollection";

        /// <summary>
        /// These monikers are passed to NewComponent to create business components, and each result
        /// is cast to the matching interface. A moniker and its interface cast must therefore stay
        /// paired.
        /// </summary>
        private const string m_Moniker_Task = "Welririx.Core.BatchProcessing.Task";
        private const string m_Moniker_SubBatchTask = "Welririx.Core.BatchProcessing.SubBatchTask";
        private const string m_Moniker_Schedule = "Welririx.Core.BatchProcessing.Schedule";
        private const string m_Moniker_ScheduleCollection = "Welririx.Core.BatchProcessing.ScheduleCollection";
        private const string m_Moniker_Server = "Welririx.Core.BatchProcessing.Server";
        private const string m_Moniker_ServerCollection = "Welririx.Core.BatchProcessing.ServerCollection";
        private const string m_Moniker_SubBatchTaskCollection = "Welririx.Core.BatchProcessing.SubBatchTaskCollection";
        private const string m_Moniker_TaskLog = "Welririx.Core.BatchProcessing.TaskLog";
        private const string m_Moniker_TaskLogCollection = "Welririx.Core.BatchProcessing.TaskLogCollection";
        private const string m_Moniker_TimeSchedule = "Welririx.Resources.TimeSchedule";

        private const string m_MSG_ISDELETESERVER = "ISDeleteServer";
        private const string m_MSG_ISDELETESUBTASK = "ISDeleteSubTask";

        private CmdSetDropDownBoxSelections _dropDownTasks = null;
        private string m_PageUrl = "BatchProcessing.aspx";
        /// <summary>
        /// Holds the name last chosen in the available tasks edit box. It survives postbacks
        /// through SaveStateSettings and RetrieveStateSettings under PreviousTask.
        /// AvailableTaskChanged compares against it so the same selection is not processed twice.
        /// </summary>
        private string _previousTask = string.Empty;

        #region PageUrl
        protected override string PageUrl
        {
            get
            {
                // Combines the base page path with BatchProcessing.aspx; InitView builds the same
                // string inline for SetViewPage.
                return base.PagePath + @"/" + m_PageUrl;
            }
        }
        #endregion

        #region SelectedNodeId Property
        protected string SelectedNodeId
        {
            get 
            {
                // Kept in applet state so the id chosen in OnTreeSelect or OnAddNewSubTask is
                // still known on later postbacks. It returns null when nothing was saved. The
                // ServerKey property splits it when no ServerKey state value exists, so it must be
                // set before that fallback runs.
                return (string)this.GetStateValue("SelectedNodeId");
            }
            set
            {
                this.SaveStateValue("SelectedNodeId", value);
            }
        }
        #endregion

        #region GetControlName
        /// <summary>
        /// This function gets the decorated control name 
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        private string GetControlName(string sName)
        {
            // Returns the first control-value key whose text ends with sName, which is the
            // control's full decorated id, or an empty string when no key matches. When several
            // keys end with the same name, the dictionary's enumeration order decides which one is
            // returned.
            string sDecoratedName = "";

            //  Loop thru the all the control values
            IDictionaryEnumerator oEnumerator = this.VContext.ControlValues.GetEnumerator();
            if (oEnumerator != null)
            {
                while (oEnumerator.MoveNext() == true)
                {
                    //  See if the user control name is contained in one of the keys
                    if (oEnumerator.Key.ToString().EndsWith(sName) == true)
                    {
                        sDecoratedName = oEnumerator.Key.ToString();
                        break;
                    }
                }
            }

            return sDecoratedName;
        }
        #endregion GetControlName
                
        #region SetDefaultValues
        /// <summary>
        /// Performs any necessary initialization of the Applet
        /// </summary>
        /// <returns>Result object indicating the success of the method</returns>
        protected override Result SetDefaultValues()
        {
            // Rebuilds the applet's working set: existing components are cleared, fresh task,
            // schedule, subtask link, server and server list components are created and
            // registered, and the server list is loaded. OnRefresh, OnSetDefaultServer and
            // SaveServerInfo call this again, so anything loaded earlier into the shared
            // components is discarded each time they run.
            Result oResult = Result.Success;

            //  We need to suspend event validation as this applet is dynamic for each selected tree item
            PageValidationMode = PageValidationMode.LockFields;
            oResult = base.SetDefaultValues();

            //  Make sure there are no components already created
            if (CompList != null)
            {
                // Clearing first means a repeated call starts from an empty list, so the
                // components created below are the only ones registered under these ids.
                oResult = CompList.Clear();
            }

            if (oResult.IsSuccess == true)
            {
                //  Create all the components we need for our view
                ISchedule oSchedule = (ISchedule)NewComponent(m_Moniker_Schedule, CurrentUser);
                IServer oServer = (IServer)NewComponent(m_Moniker_Server, CurrentUser);
                IServerCollection oServers = (IServerCollection)NewComponent(m_Moniker_ServerCollection, CurrentUser);
                ITask oTask = (ITask)NewComponent(m_Moniker_Task, CurrentUser);
                ISubBatchTask oSubBatchTask = (ISubBatchTask)NewComponent(m_Moniker_SubBatchTask, CurrentUser);

                if ((oServers != null) || (oSubBatchTask != null) || (oTask != null)
                    || ((oSchedule != null) || (oServer != null)))
                {
                    // AutoLoad is turned off for the task, schedule and subtask link, so they hold
                    // no data until LoadTask, LoadSubTask or an add flow fills them explicitly.
                    // The server list, by contrast, is loaded at once because PopulateRoot reads
                    // it to build the server nodes.
                    oSchedule.AutoLoad = false;
                    oTask.AutoLoad = false;
                    oSubBatchTask.AutoLoad = false;

                    //  Add the new components to the applet's CompList
                    CompList.Add(oSubBatchTask, m_SubBatchTask);
                    CompList.Add(oSchedule, m_Schedule);
                    CompList.Add(oTask, m_Task);
                    CompList.Add(oServer, m_Server);

                    //  Set the BatchManager config path
                    this.SaveStateValue("ConfigPath", ServerApplication.Path);

                    // The server list is registered and loaded last, and its load result is added
                    // to the returned result so a failed load reaches the caller.
                    CompList.Add(oServers, m_ServerCollection);
                    oResult += oServers.Load();
                }
            }

            return oResult;
        }
        #endregion SetDefaultValues

        #region InitView
        public override Result InitView()
        {
            Result oResult = Result.Success;
            // Points the view at the batch processing page under the applet's page path.
            oResult = base.SetViewPage(PagePath + @"/" + m_PageUrl);
            return oResult;
        }
        #endregion InitView

        #region InitialLoad
        protected override Result InitialLoad()
        {
            // The first load builds only the Root node's children: the Servers node and one node
            // per loaded server. Tasks and subtasks are fetched later, when the tree asks for a
            // node's children.
            Result oResult = base.InitialLoad();

            //  Populate the tree with starting Nodes
            PopulateChildNodes(BatchProcessingApplet.m_RootID);

            return oResult;
        }
        #endregion InitialLoad

        #region CleanUpStateSettings
        protected override void CleanUpStateSettings()
        {
            // Removes every state value this applet writes, so a later session starts without a
            // stale form name, node selection, server key or control prefix.
            base.CleanUpStateSettings();
            this.ClearStateValue("CurrentUCC");
            this.ClearStateValue("CurrentPage");
            this.ClearStateValue("ServerPageDecoratorID");
            this.ClearStateValue("CurrentState");
            this.ClearStateValue("TaskPageDecoratorID");
            this.ClearStateValue("SelectedNodeId");
            this.ClearStateValue("ServerKey");
            this.ClearStateValue("SubTaskPageDecoratorID");
            this.ClearStateValue("ConfigPath");
            this.ClearStateValue("UCCTimeSchedulePrefix");
            this.ClearStateValue("PreviousTask");
        }
        #endregion

        #region RetrieveStateSettings
        protected override Result RetrieveStateSettings()
        {
            Result oResult = base.RetrieveStateSettings();
            // Restores the last chosen available task name saved by SaveStateSettings; it is null
            // when nothing has been saved yet.
            this._previousTask = (string)this.GetStateValue("PreviousTask");
            return oResult;
        }
        #endregion

        #region SaveStateSettings
        protected override void SaveStateSettings(bool final)
        {
            // Written before the base save so that PreviousTask is included in whatever the base
            // class persists.
            this.SaveStateValue("PreviousTask", this._previousTask);
            base.SaveStateSettings(final);
        }
        #endregion

        #region Events

        #region Events and Delegates OnEvent Functions
        /// <summary>
        /// This function Populates child nodes to root node
        /// </summary>
        /// <returns>
        /// The result object indicating the success of the operation
        /// </returns>
        private void PopulateChildNodes(string strNodeId)
        {
            // Expands one tree node by its id. A one-token id equal to Root builds the server
            // list, a three-token id (a server) loads its top-level tasks, and any longer id (a
            // task or subtask) loads its subtasks. A two-token id, the Servers node, is skipped
            // because its children are created together with it. For example, Root,Servers,7
            // populates the tasks of server 7. A failure is shown in an error message box rather
            // than returned.
            Result oResult = Result.Success;
            string[] tokens = strNodeId.Split(new char[] { ',' });
            string lasttoken = tokens[tokens.Length - 1];

            if (tokens.Length != 2)
            {
                oResult = Page.AddCommand(new CmdResetNode(BatchProcessingApplet.m_TreeID, strNodeId));
                if (oResult.IsSuccess == true)
                {
                    if (lasttoken == BatchProcessingApplet.m_RootID)
                    {
                        oResult += PopulateRoot(strNodeId, lasttoken);
                    }

                    if (tokens.Length == 3)//Level 3--Task
                    {
                        oResult += PopulateTask(strNodeId, lasttoken, false);
                    }
                    else if (tokens.Length > 3) //Level >3 --SubTask
                    {
                        oResult += PopulateSubBatchTask(strNodeId, lasttoken);
                    }
                }
            }
            if (oResult.HasFailed)
            {
                this.OpenMessageBox(oResult.Message, CmdShowMessageBox.MessageBoxType.Error);
            }
        }

        /// <summary>
        /// Records the current edit box text as the previous task and opens the available tasks
        /// child applet with that name. The name the user chooses comes back through
        /// OnAvailableTasksClosed.
        /// </summary>
        public Result OnShowAvailableTasks()
        {
            Result oResult = Result.Success;
            EventDelegate oDelegate = new EventDelegate(this.OnAvailableTasksClosed);
            
            //  Get the current task selected in the EditBox for use with the Task applet
            string fieldName = this.GetControlName(@"ebAvailableTasks");
            string name = (string)this.GetControlValue(fieldName);
            this._previousTask = name;

            oResult = this.CallChildApplet("Welririx.Core.BatchProcessing.AvailableTasksApplet",
                                            oDelegate, 
                                            name);
            return oResult;

        }

        /// <summary>
        /// This function Available Text Closed event to display available task data on the screen
        /// </summary>
        /// <returns>
        /// The result object indicating the success of the operation
        /// </returns>
        public Result OnAvailableTasksClosed(params object[] args)
        {
            // Callback of the available tasks applet. A returned name is written into the edit
            // box, recorded as the previous task and passed to OnSelectDropDown, which swaps in
            // the matching time schedule and condition editors. A null or empty argument list
            // leaves everything unchanged.
            Result oResult = Result.Success;

            if ((args != null) && (args.Length > 0))
            {
                oResult = this.SetControlValueContaining("ebAvailableTasks", (string)args[0]);
                this._previousTask = (string)args[0];
                if (oResult.IsSuccess == true)
                {
                    oResult = this.OnSelectDropDown((string)args[0]);
                }
            }

            return oResult;
        }

        /// <summary>
        /// This function Save  SubTask ID
        /// </summary>
        /// <returns>
        /// None
        /// </returns>
        private void SaveSubTaskID()
        {
            //  Get the user control container we'll be using
            EditBox ebAvailableTasks = (EditBox)this.FindControl("ebAvailableTasks");
            // Stores the ClientID text in front of ebAvailableTasks as SubTaskPageDecoratorID. The
            // subtask save and ShowConditions prepend it to ids such as ebTaskName,
            // chkContinueOnError and TaskScheduleControl. A missing control, or an index of 0 (no
            // prefix), stores nothing and leaves any earlier value in place.
            if (ebAvailableTasks != null)
            {
                //  Extract the decorator as we'll need it later to set the user control container for our task control
                int index = ebAvailableTasks.ClientID.IndexOf("ebAvailableTasks");
                if (index > 0)
                {
                    string pageDecoratorID = ebAvailableTasks.ClientID.Substring(0, index);
                    this.SaveStateValue("SubTaskPageDecoratorID", pageDecoratorID);
                }
            }
        }

        /// <summary>
        /// This function gets Serverkey
        /// </summary>
        /// <returns>
        /// Serverkey
        /// </returns>
        public Int32 ServerKey
        {
            // Prefers the ServerKey state value, which the tree select and add task flows store,
            // and otherwise reads index 2 of SelectedNodeId. For example, with no state value and
            // Root,Servers,7,42 selected, the key is 7. Fewer than three tokens throws an
            // exception, and a non-numeric value makes Int32.Parse throw.
            get
            {
                Object oStateValue = this.GetStateValue("ServerKey");
                String strServerKey = ((oStateValue != null) ? oStateValue.ToString() : String.Empty);
                if (String.IsNullOrEmpty(strServerKey) == true)
                {
                    String[] strSelectedNodeIdTokens = this.SelectedNodeId.Split(new Char[] { ',' });
                    if (strSelectedNodeIdTokens.Length < 3)
                    {
                        throw new Exception("Unable to get the server key.");
                    }
                    else
                    {
                        strServerKey = strSelectedNodeIdTokens[m_Server_Level];
                    }
                }

                return Int32.Parse(strServerKey);
            }
        }
        
        /// <summary>
        /// This function handles Tree select event to display server, subtask, task
        /// </summary>
        /// <returns>
        /// The result object indicating the success of the operation
        /// </returns>
        public Result OnTreeSelect()
        {
            // Handles a tree selection by the number of tokens in the node id. Two tokens (the
            // Servers node) show the empty form, three (a server) show the server form, four (a
            // top-level task) open the task form, and five or more (a subtask) open the subtask
            // form. Child applets are cancelled first, so no editor from the previous selection
            // stays attached.
            Result oResult = Result.Success;

            this.SelectedNodeId = this.GetSelectedNodeId();
            String[] tokens = this.SelectedNodeId.Split(new char[] { ',' });
            string lasttoken = tokens[tokens.Length - 1];
            // The last token is parsed as a task key. When parsing throws, as it does for a
            // non-numeric token, the default 1 is kept and the exception is ignored. The key is
            // used only when the condition editor child applet is created for a task.
            int iTaskKey = 1; //a value 1 means a server is selected
            try
            {
                iTaskKey = Converter.CastToInt(lasttoken);
            }
            catch (Exception)
            {
            }

            // cancel all child applets if any
            oResult = this.CancelChildApplets();

            if (tokens.Length == 2 && oResult.IsSuccess == true)
            {
                oResult = this.ShowEmptyForm();
            }
            else if (tokens.Length == 3 && oResult.IsSuccess == true)
            {
                oResult += this.ShowServerInfo();
            }
            else if (tokens.Length == 4 && oResult.IsSuccess == true)
            {
                this.SaveStateValue("CurrentUCC", "Task.ascx");
                this.SaveStateValue("CurrentState", BatchProcessingApplet.m_UpdateState);
                // For a four-token id such as Root,Servers,7,42, the next-to-last token is the
                // server key 7. It is stored so that the ServerKey property and the task update
                // save can use it.
                this.SaveStateValue("ServerKey", tokens[tokens.Length - 2]);

                // LoadTask runs before the view swap and acts only in Update state, which is set
                // just above. It fills the shared task and schedule components that the task form
                // reads.
                oResult += this.LoadTask(lasttoken);
                if (oResult.IsSuccess == true)
                {
                    CmdSwapView oCommand;
                    oResult = this.SwapView("UserControlContainer", PagePath + @"/Task.ascx", out oCommand);
                }

                if (oResult.IsSuccess == true)
                {
                    ITask oTask = (ITask)this.CompList.GetByID(BatchProcessingApplet.m_Task);

                    // The stored time schedule type is read only when the task has exactly one
                    // schedule. Otherwise None is passed, and ShowTimeSchedule treats any type
                    // other than Once as a recurring view.
                    TimeScheduleType timeScheduleType = TimeScheduleType.None;
                    if ((oTask != null) && (oTask.Schedule.Count == 1))
                    {
                        timeScheduleType = oTask.Schedule[0].TimeSchedule.ScheduleType;
                    }

                    if (oTask != null)
                    {
                        string monikerClass = oTask.Moniker;

                        // The parent moniker drops the last dotted segment of the task moniker:
                        // for A.B.C it is A.B. It is the key under which an existing condition
                        // editor child is found and removed.
                        string[] monikerParts = monikerClass.Split('.');
                        string parentsMonikerClass = string.Join(".", monikerParts, 0, monikerParts.Length - 1);
                        string sTaskType = oTask.TaskType;
                        //  Populate the task name text
                        this.SetTaskOnEditbox(oTask);

                        // The ClientID prefix of the time schedule container is saved as
                        // UCCTimeSchedulePrefix so that later events, such as a frequency change
                        // or a task selection, swap views into the same container.
                        // ShowTimeSchedule is called only when the container is found.
                        UserControlContainer ucc = (UserControlContainer)this.FindControl("uccTimeSchedule");
                        if (ucc != null)
                        {
                            int index = ucc.ClientID.IndexOf("uccTimeSchedule");
                            if (index > 0)
                            {
                                string timeSchedulePrefix = ucc.ClientID.Substring(0, index);
                                this.SaveStateValue("UCCTimeSchedulePrefix", timeSchedulePrefix);
                            }

                            this.ShowTimeSchedule(timeScheduleType, monikerClass, sTaskType);
                        }

                        // GetUccMoniker picks the condition editor for this task. A null result
                        // disables the Save button and returns early, and the string default shows
                        // the invalid editor error. Any other value enables Save and is loaded
                        // below as a child applet.
                        string uccMonikerSub = TaskHelper.GetUccMoniker(monikerClass, sTaskType, parentsMonikerClass);

                        if (uccMonikerSub == null)
                        {
                            oResult += this.Page.AddCommand(new CmdSetInternalButtonDisabled("btn_Save",true));
                            return oResult;
                        }
                        else if(uccMonikerSub == NullDefault.StringDefault)
                        {
                            return TaskHelper.ShowInvalidUCCError(this);
                        }

                        oResult += this.Page.AddCommand(new CmdSetInternalButtonDisabled("btn_Save", false));

                        // Any condition editor left from an earlier selection is removed, so only
                        // one editor is bound to the TaskScheduleControl container.
                        VisualDelegate oChild = this.FindChild(parentsMonikerClass);
                        if (oChild != null)
                        {
                            //  We have an existing child visual in support of a user control container already!  remove it
                            this.RemoveChild(oChild.AppletID);
                        }

                        // Calendar-driven tasks get no condition editor. Otherwise the editor is
                        // created in the container named by the task page prefix plus
                        // TaskScheduleControl, with the stored condition. When the parsed key is
                        // above the integer default, the task key is passed as an extra argument.
                        if (!oTask.UseCalendar)
                        {
                            if (iTaskKey > NullDefault.IntDefault)
                            {
                                oResult += this.AddChildAppletEx(null, uccMonikerSub, (string)this.GetStateValue("TaskPageDecoratorID") + "TaskScheduleControl", null, oTask.Condition, iTaskKey);
                            }
                            else
                            {
                                oResult += this.AddChildAppletEx(null, uccMonikerSub,
                                    (string)this.GetStateValue("TaskPageDecoratorID") + "TaskScheduleControl", null, oTask.Condition);
                            }
                        }
                    }

                    //  The task type of an existing task cannot be changed
                    string fieldName = this.GetControlName("ebAvailableTasks");
                    // The task type edit box is disabled for an existing task. When the control
                    // object is not found, the Enabled attribute is set through its decorated name
                    // instead.
                    EditBox ebAvailableTasks = this.FindControl("ebAvailableTasks") as EditBox;
                    if (ebAvailableTasks != null)
                    {
                        ebAvailableTasks.Enabled = false;
                    }
                    else
                    {
                        this.SetControlAttribute(fieldName, "Enabled", false);
                    }
                }
            }
            else if (tokens.Length > 3 && oResult.IsSuccess == true)
            {
                // Subtask branch. LoadSubTask loads the parent task's schedule when none is loaded
                // yet and then replaces the shared task with the selected subtask's own task.
                // After that, the subtask form is swapped in.
                this.SaveStateValue("CurrentUCC", "SubTask.ascx");
                this.SaveStateValue("CurrentState", BatchProcessingApplet.m_UpdateState);

                oResult += this.LoadSubTask(tokens, lasttoken);
                CmdSwapView oCommand;
                oResult += this.SwapView("UserControlContainer", PagePath + @"/SubTask.ascx", out oCommand);

                if (oResult.IsSuccess == true)
                {
                    ITask oTask = (ITask)this.CompList.GetByID(BatchProcessingApplet.m_Task);

                    if (oTask != null)
                    {
                        string monikerClass = oTask.Moniker;
                        string[] monikerParts = monikerClass.Split('.');
                        string parentsMonikerClass = string.Join(".", monikerParts, 0, monikerParts.Length - 1);
                        string sTaskType = oTask.TaskType;

                        //a.	Populate the task name
                        oResult += this.SetTaskOnEditbox(oTask);

                        string uccMonikerSub = TaskHelper.GetUccMoniker(monikerClass, sTaskType, parentsMonikerClass);

                        if (uccMonikerSub == null)
                        {
                            return TaskHelper.ShowInvalidUCCError(this);
                        }

                        VisualDelegate oChild = this.FindChild(parentsMonikerClass);
                        if (oChild != null)
                        {
                            //  We have an existing child visual in support of a user control container already!  remove it
                            this.RemoveChild(oChild.AppletID);
                        }

                        // The subtask prefix is captured after the SubTask view is in place,
                        // because ShowConditions builds the condition container id from it.
                        this.SaveSubTaskID();

                        // With calendar use, the condition container gets the blank view.
                        // Otherwise the available task name for the moniker and type is looked up,
                        // and ShowConditions loads the matching editor with the task's condition.
                        if (oTask.UseCalendar)
                        {
                            this.HideConditionsUCC();
                        }
                        else
                        {
                            //b.	Populate the non calendar UCC 
                            string defaultName = "";

                            //  Determine the available tasks name from the type
                            oResult += TaskHelper.GetAvlTaskName(monikerClass, sTaskType, out defaultName);

                            this.ShowConditions(defaultName); 
                        }                       
                    }
                }

                //  The task type of an existing subtask cannot be changed
                EditBox ebAvailableTasks = this.FindControl("ebAvailableTasks") as EditBox;
                if (ebAvailableTasks != null)
                {
                    ebAvailableTasks.Enabled = false;
                }
                else
                {
                    this.SetControlAttribute(this.GetControlName("ebAvailableTasks"), "Enabled", false);
                }
            }

            return oResult;
        }

        /// <summary>
        /// This function Tree needs children event to populate root node
        /// </summary>
        /// <returns>
        /// None
        /// </returns>
        public void OnTreeNeedsChildren()
        {
            // Called when the tree asks for a node's children; the node to expand is the tree
            // state's ActionNodeId. When no tree state was posted, nothing is expanded. Exceptions
            // are shown in an error box instead of propagating.
            try
            {
                TreeSelectionState oState = this.GetControlValue(BatchProcessingApplet.m_TreeID) as TreeSelectionState;
                if (oState == null)
                {
                    return;
                }
                string strNodeId = oState.ActionNodeId;
                PopulateChildNodes(strNodeId);
            }
            catch (Exception e)
            {
                this.OpenErrorBox(e);
            }
        }

        /// <summary>
        /// This function handles Add NewServer event to add server
        /// </summary>
        /// <returns>
        /// The result object indicating the success of the operation
        /// </returns>
        /// 
        public Result OnAddNewServer()
        {
            // Prepares the server form for a new server: the shared server is cleared, child
            // applets are cancelled and the AddServers view is swapped in. CurrentUCC and
            // CurrentState are then set to AddServers.ascx and Add, so OnSaveInfo routes the next
            // save to the add branch of SaveServerInfo.
            Result oResult = Result.Success;
            IServer oServer = (IServer)this.CompList.GetByID(BatchProcessingApplet.m_Server);
            oServer.Clear();

            oResult += this.CancelChildApplets();

            if (oResult.IsSuccess)
            {
                CmdSwapView oCommand;
                oResult += this.SwapView("UserControlContainer", PagePath + @"/AddServers.ascx", out oCommand);
            }
            if (oResult.IsSuccess)
            {
                // Get the user control container we'll be using
                EditBox ebServerName = (EditBox)this.FindControl("ebServerName");
                if (ebServerName != null)
                {
                    // Extract the decorator
                    int index = ebServerName.ClientID.IndexOf("ebServerName");
                    if (index > 0)
                    {
                        string pageDecoratorID = ebServerName.ClientID.Substring(0, index);
                    }
                }
                this.SaveStateValue("CurrentUCC", "AddServers.ascx");
                this.SaveStateValue("CurrentState", "Add");
            }
            return oResult;
        }

        /// <summary>
        /// This function handles add new task event..
        /// </summary>
        /// <returns> 
        ///  Result object
        /// </returns>
        public Result OnAddNewTask()
        {
            // Prepares the task form for a new task under the selected server node. The shared
            // schedule and task are cleared, the Save button is enabled, child applets are
            // cancelled and the Task view is swapped in. Fields that apply only to a chosen task
            // stay hidden until OnSelectDropDown shows them.
            Result oResult = Result.Success;
            oResult += this.Page.AddCommand(new CmdSetInternalButtonDisabled("btn_Save", false));

            ISchedule oSchedule = (ISchedule)this.CompList.GetByID(BatchProcessingApplet.m_Schedule);
            ITask oTask = (ITask)this.CompList.GetByID(BatchProcessingApplet.m_Task);

            if ((oSchedule != null) && (oTask != null))
            {
                oSchedule.Clear();
                oTask.Clear();
                oTask.TaskName = String.Empty;

                // The selected node is a server node here, so its last token is the server key. It
                // is stored as ServerKey, and SaveTaskInfo reads it back through the ServerKey
                // property when it sets the schedule's server.
                string selectedNodeId = this.GetSelectedNodeId();
                string[] tokens = selectedNodeId.Split(new char[] { ',' });
                string lasttoken = tokens[tokens.Length - 1];

                oResult = this.CancelChildApplets();

                if (oResult.IsSuccess == true)
                {
                    oResult = this.SwapView("UserControlContainer", PagePath + @"/Task.ascx");
                }

                if (oResult.IsSuccess)
                {
                    // Get the user control container we'll be using
                    EditBox ebAvailableTasks = (EditBox)this.FindControl("ebAvailableTasks");
                    if (ebAvailableTasks != null)
                    {
                        // Extract the decorator as we'll need it later to set the user control container for our task control
                        int index = ebAvailableTasks.ClientID.IndexOf("ebAvailableTasks");
                        if (index > 0)
                        {
                            string pageDecoratorID = ebAvailableTasks.ClientID.Substring(0, index);
                            // TaskPageDecoratorID is the prefix that GetTaskMoniker,
                            // ShowConditions, HideConditionsUCC and SaveTaskInfo prepend to
                            // ebAvailableTasks, ebTaskName and TaskScheduleControl.
                            this.SaveStateValue("TaskPageDecoratorID", pageDecoratorID);
                        }
                    }

                    // Hide the Next Run Date field
                    Label oNextRunDateDate = (Label)this.FindControl("nextRunDateDate");
                    Label oNextRunDateTime = (Label)this.FindControl("nextRunDateTime");

                    Label oNextRunDateLabel = (Label)this.FindControl("nextRunDateLabel");

                    DropDownBox oOnceRecurring = (DropDownBox)this.FindControl("ddFrequency");

                    CheckBox oDisableAfterError = (CheckBox)this.FindControl("disableAfterError");
                    DropDownBox oDDScheduleDisabled = (DropDownBox)this.FindControl("scheduleDisabled");
                    EditBox oEBTimeout = (EditBox)this.FindControl("ebTimeout");

                    // These controls are dereferenced without null checks, so the Task view must
                    // contain every one of them.
                    oNextRunDateDate.IsVisible = false;
                    oNextRunDateTime.IsVisible = false;

                    oNextRunDateLabel.IsVisible = false;

                    oOnceRecurring.IsVisible = false;
                    oDisableAfterError.IsVisible = false;
                    oDDScheduleDisabled.IsVisible = false;
                    oEBTimeout.Visible = false;

                    //  Get the user control container we'll be using for the time schedule
                    UserControlContainer ucc = (UserControlContainer)this.FindControl("uccTimeSchedule");
                    if (ucc != null)
                    {
                        //  Extract the decorator as we'll need it later to set the user control container for our task control
                        int index = ucc.ClientID.IndexOf("uccTimeSchedule");
                        if (index > 0)
                        {
                            string timeSchedulePrefix = ucc.ClientID.Substring(0, index);
                            this.SaveStateValue("UCCTimeSchedulePrefix", timeSchedulePrefix);
                        }

                        string monikerClass = oTask.Moniker;
                        string[] monikerParts = monikerClass.Split('.');
                        string parentsMonikerClass = string.Join(".", monikerParts, 0, monikerParts.Length - 1);
                        string sTaskType = oTask.TaskType;
                    }

                    // CurrentState is set to Add before LoadTask runs, so LoadTask's update branch
                    // is skipped and the cleared components stay empty for the new task.
                    this.SaveStateValue("CurrentUCC", "Task.ascx");
                    this.SaveStateValue("CurrentState", "Add");

                    this.SaveStateValue("ServerKey", lasttoken);

                    oResult += this.LoadTask(lasttoken);

                    //disable UseCalendar Checkbox
                    CheckBox oUseCalendar = (CheckBox)this.FindControl("chkUseCalendar");
                    if (oUseCalendar != null)
                    {
                        // The use calendar checkbox stays hidden for a new task until
                        // ShowConditions decides, from the task configuration, whether to show it.
                        oUseCalendar.IsVisible = false;
                    }

                }

            }
            return oResult;
        }

        #region CR183422 - Add support for BatchTask to run immediately
        /// <summary>
        /// React to a change in the frequency drop down.  Show a schedule once or recurring scheduling user control
        /// </summary>
        /// <returns>The result object</returns>
        public Result OnChangeFrequency()
        {
            // Swaps the time schedule container when the frequency drop-down changes, but only
            // while the task form is shown. Once loads the single-run view. Any other value loads
            // the recurring view with or without task repeat, as GetTaskRepeat decides for the
            // task's moniker and type.
            Result oResult = Result.Success;

            //  What state are we in?  Are we in Task or SubTask?
            if ((string)GetStateValue("CurrentUCC") == "Task.ascx")
            {
                //  Get the frequency selection value
                string selectedValue = this.GetControlValue(this.GetControlName("ddFrequency")) as string;

                if (selectedValue == "Once")
                {
                    //  Show the once scheduling ucc
                    this.SwapView((string)GetStateValue("UCCTimeSchedulePrefix") + "uccTimeSchedule", PagePath + @"/ScheduleOnce.ascx");
                }
                else
                {
                    ITask oTask = (ITask)this.CompList.GetByID(BatchProcessingApplet.m_Task);
                    string monikerClass = oTask.Moniker;
                    string[] monikerParts = monikerClass.Split('.');
                    string parentsMonikerClass = string.Join(".", monikerParts, 0, monikerParts.Length - 1);
                    string sTaskType = oTask.TaskType;

                    // When the shared task has no moniker or no type, as for a new unsaved task,
                    // both are derived from the edit box choice instead. GetTaskMoniker returns
                    // the moniker with the type appended, so for A.B.C.5 the type is 5, the
                    // moniker class is A.B.C and the parent is A.B.
                    if (parentsMonikerClass.Length == 0 ||
                        sTaskType.Length == 0)
                    {
                        string newMonikerClass = GetTaskMoniker("TaskPageDecoratorID");

                        monikerParts = newMonikerClass.Split('.');

                        sTaskType = monikerParts[monikerParts.Length - 1];
                        monikerClass = string.Join(".", monikerParts, 0, monikerParts.Length - 1);
                        parentsMonikerClass = string.Join(".", monikerParts, 0, monikerParts.Length - 2);
                    }

                    if (TaskHelper.GetTaskRepeat(monikerClass, sTaskType))
                    {
                        //  Show the recurring ucc
                        this.SwapView((string)GetStateValue("UCCTimeSchedulePrefix") + "uccTimeSchedule", PagePath + @"/TimeScheduleWithTaskRepeat.ascx");
                    }
                    else
                    {
                        //  Show the recurring ucc
                        this.SwapView((string)GetStateValue("UCCTimeSchedulePrefix") + "uccTimeSchedule", PagePath + @"/TimeScheduleWithoutTaskRepeat.ascx");

                    }
                }
            }

            return oResult;
        }
        #endregion CR183422

        public Result AvailableTaskChanged()
        {
            // Runs when the available task text changes. The selection is processed only when the
            // name is non-empty, contains no percent sign and differs from the previous task. This
            // keeps repeated change events for the same name from reloading the editors.
            Result oResult = Result.Success;
            //  Get the current task selected in the EditBox for use with the Task applet and 
            //  the default time schedule for tasks
            string fieldName = this.GetControlName(@"ebAvailableTasks");
            string name = (string)this.GetControlValue(fieldName);

            if ((name.Length > 0) && !(name.Contains("%"))
                && (this._previousTask != name))
            {
                this._previousTask = name;
                
                oResult = this.OnSelectDropDown(name);
            }

            return oResult;
        }

        #region OnUseCalendarChanged
        /// <summary>
        /// Reads the use calendar checkbox from the control object when it exists, and otherwise
        /// from the posted value under its decorated name. The value is cast to bool, so it must
        /// hold a boolean.
        /// </summary>
        public bool isUseCalendarChecked()
        {
            bool isChecked = false;
            CheckBox oUseCalendar = this.FindControl("chkUseCalendar") as CheckBox;
            if (oUseCalendar != null)
            {
                isChecked = (bool)oUseCalendar.Value;
            }
            else
            {
                string fieldName = this.GetControlName("chkUseCalendar");
                isChecked = (bool)this.GetControlValue(fieldName);
            }
            return isChecked;
        }
        /// <summary>
        /// Set Use Calendar checkbox to show enbaled or disabled on Condition drop down
        /// </summary>
        /// <returns></returns>
        public Result OnUseCalendarChanged()
        {
            // Keeps the condition editor in step with the checkbox. Checked hides the editor
            // behind the blank view; unchecked reloads the editor for the task named in the
            // available tasks edit box.
            Result result = Result.Success;
            if (isUseCalendarChecked())//html checkbox
            {

                this.HideConditionsUCC();//Hide Conditions
            }
            else
            {
                string fieldName = this.GetControlName(@"ebAvailableTasks");
                string name = (string)this.GetControlValue(fieldName);
                if (result.IsSuccess == true)
                {
                    result = this.ShowConditions(name);//Show Conditions
                }
            }

            return result;
        }

        /// <summary>
        /// This function Hide Conditions User control Container
        /// </summary>
        /// <returns></returns>
        public Result HideConditionsUCC()
        {
            // Swaps TaskTypeBlank into the task page's TaskScheduleControl container, which takes
            // the place of the condition editor view.
            Result result = Result.Success;
            string pageDecoratorID = (string)this.GetStateValue("TaskPageDecoratorID");
            result += SwapView(pageDecoratorID + "TaskScheduleControl", PagePath + @"/TaskTypeBlank.ascx");
            return result;
        }
        #endregion
        /// <summary> 
        /// This method is to get the selected dropdown value and to update all the needed controls with the selected value
        /// </summary>
        /// <returns>Result object</returns>
        public Result OnSelectDropDown(string name)
        {
            // Applies a new task selection. On the task form it swaps in the time schedule view,
            // then the condition editor, then shows the frequency, disable after error, schedule
            // disabled and timeout controls and selects Enabled in the schedule disabled
            // drop-down. Each later step runs only when the earlier ones succeeded. On the subtask
            // form only the condition editor is shown.
            Result oResult = Result.Success;
            TaskConfigElement cfg = null;
            TaskHelper.GetTaskWithName(name, out cfg, CurrentUser);

            if ((string)GetStateValue("CurrentUCC") == "Task.ascx")
            {
                oResult += ShowTimeSchedule(name);

                if (oResult.IsSuccess == true)
                {
                    //  Show the conditions
                    oResult += ShowConditions(name);

                    if (oResult.IsSuccess == true)
                    {
                        //  Show the frequency area (moved from ShowTimeSchedule)
                        SetControlAttribute(this.GetControlName("ddFrequency"), "Visible", true);
                        SetControlAttribute(this.GetControlName("disableAfterError"), "Visible", true);
                        SetControlAttribute(this.GetControlName("scheduleDisabled"), "Visible", true);
                        SetControlAttribute(this.GetControlName("ebTimeout"), "Visible", true);

                        this.Page.AddCommand(new CmdSetDropDownBoxSelectedValue(this.GetControlName("scheduleDisabled"), "Enabled"));
                    }
                }
            }
            else if ((string)GetStateValue("CurrentUCC") == "SubTask.ascx")
            {
                this.ShowConditions(name);
            }

            return oResult;
        }

        public Result ShowTimeSchedule(String name)
        {
            // Looks up the task configuration by name and derives the condition editor moniker
            // from the configured moniker plus its numeric task type. An unknown name returns
            // success with no view change. When an editor exists, the time schedule container gets
            // the recurring view with or without task repeat.
            Result oResult = Result.Success;
            TaskConfigElement cfg = null;
            
            bool b = TaskHelper.GetTaskWithName(name, out cfg, CurrentUser);
            if (!b)
                return Result.Success;
            
            // For a configured moniker A.B.C with type value 5 the combined moniker is A.B.C.5,
            // which ExtractInfoFromMonikerTaskType splits into the type, the moniker class and the
            // parent moniker.
            String moniker = cfg.Moniker + "." + ((int)cfg.TaskType).ToString();
            

            String monikerClass;
            String sTaskType;
            String sParentsMonikerClass;
            TaskHelper.ExtractInfoFromMonikerTaskType(moniker, out sTaskType, out monikerClass, out sParentsMonikerClass);

            string uccMoniker = TaskHelper.GetUccMoniker(monikerClass, sTaskType, sParentsMonikerClass);
            if (uccMoniker == null)
            {
                oResult += TaskHelper.ShowInvalidUCCError(this);
            }

            if (oResult.IsSuccess == true)
            {
                if (TaskHelper.GetTaskRepeat(monikerClass, sTaskType))
                {
                    this.SwapView((string)GetStateValue("UCCTimeSchedulePrefix") + "uccTimeSchedule", PagePath + @"/TimeScheduleWithTaskRepeat.ascx");
                }
                else
                {
                    this.SwapView((string)GetStateValue("UCCTimeSchedulePrefix") + "uccTimeSchedule", PagePath + @"/TimeScheduleWithoutTaskRepeat.ascx");

                }
            }


            return oResult;
        }

        /// <summary>
        /// Loads the condition editor for a named task, returning success without changes for an
        /// unknown name. Otherwise it removes any existing editor under the parent moniker and
        /// shows or hides the use calendar checkbox according to the configured calendar type. When
        /// the checkbox is not checked, it adds the editor child applet in the container of the
        /// form named by CurrentUCC.
        /// </summary>
        public Result ShowConditions(String name)
        {
            Result oResult = Result.Success;
            TaskConfigElement cfg = null;

            bool b = TaskHelper.GetTaskWithName(name, out cfg, CurrentUser);
            if (!b)
                return Result.Success;

            String moniker = cfg.Moniker + "." + ((int)cfg.TaskType).ToString();


            String monikerClass;
            String sTaskType;
            String sParentsMonikerClass;
            TaskHelper.ExtractInfoFromMonikerTaskType(moniker, out sTaskType, out monikerClass, out sParentsMonikerClass);

            string uccMoniker = TaskHelper.GetUccMoniker(monikerClass, sTaskType, sParentsMonikerClass);
            if (uccMoniker == null)
            {
                oResult += TaskHelper.ShowInvalidUCCError(this);
            }

            if (oResult.IsSuccess == true)
            {
                VisualDelegate oChild = this.FindChild(sParentsMonikerClass);
                if (oChild != null)
                {
                    // We have an existing child visual in support of a user control container already!  remove it
                    this.RemoveChild(oChild.AppletID);
                }

                //Hide UseCalendar
                if (cfg.UseCalendarType == BatchProcessingConfig.UseCalendarType.None)
                {
                    //Uncheck and hide UseCalendar checkbox
                    oResult += this.Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName("chkUseCalendar"), "checked", false));
                    oResult += this.Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName("chkUseCalendar"), "visible", false));

                }
                else
                {
                    //show UseCalendar checkbox
                    oResult += this.Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName("chkUseCalendar"), "visible", true));
                }

                //Use old Condition if Use Calendar not checked
                if (!isUseCalendarChecked())
                {       
                    // The editor starts from the shared task's current condition: the stored
                    // condition for a loaded task, and whatever the cleared component holds for a
                    // new one.
                    string sTempCondition = "";
                    //try to load Condition if it is called by onChange event
                    ITask oTaskConfig = (ITask)this.CompList.GetByID(BatchProcessingApplet.m_Task);
                    if (oTaskConfig != null)
                    {
                        sTempCondition = oTaskConfig.Condition;
                    }
                    // On the task form, inspection, group inspection and CASS task types pass one
                    // extra argument to the editor: the inspection source for the first two, the
                    // task type for the third. Other types, and the subtask form, pass only the
                    // condition.
                    if ((string)GetStateValue("CurrentUCC") == "Task.ascx")
                    {
                        string pageDecoratorID = (string)GetStateValue("TaskPageDecoratorID"); 
                        if (TaskHelper.IsInspectionSchedule(moniker, sTaskType))
                        {
                            oResult += this.AddChildAppletEx(null, uccMoniker, pageDecoratorID +
                                "TaskScheduleControl", null, sTempCondition, TaskHelper.DetermineInspSource(sTaskType));
                        }
                        else if (TaskHelper.IsGroupInspectionSchedule(moniker, sTaskType))
                        {
                            oResult += this.AddChildAppletEx(null, uccMoniker, pageDecoratorID +
                                "TaskScheduleControl", null, sTempCondition, TaskHelper.DetermineInspSource(sTaskType));
                        }
                        else if (TaskHelper.IsCassTask(moniker, sTaskType))
                        {
                            oResult += this.AddChildAppletEx(null, uccMoniker, pageDecoratorID +
                                "TaskScheduleControl", null, sTempCondition, sTaskType);
                        }
                        else
                        {

                            oResult += this.AddChildAppletEx(null, uccMoniker, pageDecoratorID +
                                "TaskScheduleControl", null, sTempCondition);
                        }
                    }
                    else if ((string)GetStateValue("CurrentUCC") == "SubTask.ascx")
                    {
                        oResult += this.AddChildAppletEx(null, uccMoniker, (string)GetStateValue("SubTaskPageDecoratorID") +
                            "TaskScheduleControl", null, sTempCondition);
                    }
                }

            }

            return oResult;
        }

        /// <summary>
        /// This function handles add new subtask event.
        /// </summary>
        /// <returns>
        /// None
        /// </returns>
        public Result OnAddNewSubTask()
        {
            // Opens the subtask form to add a child under the selected task or subtask node, whose
            // last token is the parent key. The shared task is cleared and child applets are
            // cancelled before the SubTask view is swapped in.
            Result oResult = Result.Success;

            string parentKey = this.GetParentKey();

            //reset task
            ITask task = (ITask)CompList.GetByID(m_Task);
            if (task != null)
            {
                task.Clear();
                task.TaskName = String.Empty;
            }

            oResult = this.CancelChildApplets();

            if (oResult.IsSuccess)
            {
                oResult = this.SwapView("UserControlContainer", PagePath + @"/SubTask.ascx");
            }



            if (oResult.IsSuccess)
            {
                this.SaveSubTaskID();

                // CurrentState is already Add when LoadSubTask runs, and both LoadSubTask and
                // LoadTask load only in Update state, so nothing is loaded here. The node id is
                // still refreshed into SelectedNodeId for the later ServerKey fallback.
                this.SaveStateValue("CurrentUCC", "SubTask.ascx");
                this.SaveStateValue("CurrentState", "Add");

                this.SelectedNodeId = this.GetSelectedNodeId();

                string[] strNodeIdTokens = this.SelectedNodeId.Split(new Char[] { ',' });

                oResult += this.LoadSubTask(strNodeIdTokens, parentKey);

            }
            return oResult;
        }

        /// <summary>
        /// This function handles controls based on save mode to save server, task and  subtask information
        /// </summary>
        /// <returns>
        /// None
        /// </returns>
        public Result OnSaveInfo()
        {
            // Routes Save to the form recorded in CurrentUCC. Any other value, such as the empty
            // form, saves nothing and returns success.
            Result oResult = Result.Success;
            //Check what page to save information
            switch ((string)this.GetStateValue("CurrentUCC"))
            {
                case "AddServers.ascx":
                    oResult +=  this.SaveServerInfo(); break;
                case "Task.ascx":
                    oResult +=  this.SaveTaskInfo(); break;
                case "SubTask.ascx":
                    oResult +=  this.SaveSubBatchTaskInfo(); break;
            }
            return oResult;

        }

        /// <summary>
        /// This function handles Show All Tasks to List all Tasks
        /// </summary>
        /// <returns> 
        /// None
        /// </returns>
        public Result OnShowAllTasks()
        {
            // Reloads a server node's children, this time including tasks whose schedules are not
            // in Scheduled status; the normal expansion shows Scheduled ones only. The server key
            // is the last token of the selected node. The tree state is dereferenced without a
            // null check, so one must have been posted.
            Result oResult = Result.Success;
            TreeSelectionState oState = this.GetControlValue(BatchProcessingApplet.m_TreeID) as TreeSelectionState;
            string strNodeId = oState.ActionNodeId;

            String lasttoken = this.GetParentKey();
            oResult = this.Page.AddCommand(new CmdResetNode(BatchProcessingApplet.m_TreeID, strNodeId));
            if (oResult.IsSuccess == true)
            {
                oResult += this.PopulateTask(strNodeId, lasttoken, true);
            }

            return oResult;
        }

        public Result OnShowServerStatus()
        {
            // Opens the status applet for the server whose key is the last token of the selected
            // node; a non-numeric token makes Int32.Parse throw.
            string serverStatusAppletName = "Welririx.Core.BatchProcessing.BatchManagerStatusApplet";
            return this.CallChildApplet(serverStatusAppletName, null, null, Int32.Parse(this.GetParentKey()));
        }

        /// <summary>
        /// This function handles Set Default server event.
        /// </summary>
        /// <returns>
        /// Result object
        /// </returns>
        public Result OnSetDefaultServer()
        {
            // Marks the selected server as the default: it is loaded by key, flagged and updated.
            // The components are then rebuilt and the server list repopulated, so icons and
            // context menus reflect the new default.
            Result oResult = Result.Success;
            String lasttoken = this.GetParentKey();

            IServer oServer = (IServer)CompList.GetByID(m_Server);
            oServer.ServerKey = System.Convert.ToInt32(lasttoken);

            oResult += oServer.LoadByKey();
            if (oResult.IsSuccess == true)
            {
                oServer.IsDefault = true;
                oResult += oServer.Update();
                if (oResult.IsSuccess == true)
                {
                    oResult += this.SetDefaultValues();
                    this.PopulateChildNodes(m_RootID);
                }
                string selectedNodeId = this.GetSelectedNodeId();
                // The node the command was run on is selected again whether or not the update
                // succeeded.
                oResult += this.Page.AddCommand(new CmdTreeSelectNode(BatchProcessingApplet.m_TreeID, selectedNodeId));
            }
            return oResult;
        }

        /// <summary>
        /// This function handles Delete server event
        /// </summary>
        /// <returns>
        /// The result object indicating the success of the operation
        /// </returns>
        public Result OnDeleteServer()
        {
            // Deletion is refused while any schedule on this server is in Scheduled status.
            // Otherwise a yes/no confirmation box is opened, and OnConfirmDeleteServerMsgBoxClosed
            // performs the delete.
            Result oResult = Result.Success;
            //Check for Scheduled task
            string parentKey = GetParentKey();

            //Prevent deleting a server that is running or will run scheduled tasks
            IScheduleCollection schedules = NewComponent(m_Moniker_ScheduleCollection, CurrentUser) as IScheduleCollection;
            if (schedules != null)
            {
                DBOperativeCollection whereClause = new DBOperativeCollection();
                whereClause.Add(new IDOperativeByCommonID("Core.BatchProcessing",
                    "Schedule.Server", ComparisonOperator.Equal, parentKey));
                whereClause.Add(new IDOperativeByCommonID("Core.BatchProcessing",
                    "Task.Schedule.ScheduleStatus", ComparisonOperator.Equal, (int)BatchScheduleStatus.Scheduled));
                oResult += schedules.LoadScheduledTasks(whereClause);
            }
            
            if (oResult.IsSuccess == true)
            {
                if (schedules.Count != 0)
                {
                    String m = "CannotDeleteServer";
                    ServerApplication.Strings.LoadLocalString(ref m, this, "CannotDeleteServer");
                    oResult = OpenMessageBox(m);
                }
                else
                {
                    //  Confirm if the user wants to delete server
                    string m_strMessage = "ConfirmDeleteServer";
                    oResult += ServerApplication.Strings.LoadLocalString(ref m_strMessage, this, "ConfirmDeleteServer");
                    oResult += this.OpenMessageBox(m_strMessage, 
                        CmdShowMessageBox.MessageBoxType.YESNO, 
                        new EventDelegate(OnConfirmDeleteServerMsgBoxClosed),
                        new CmdShowMessageBox.MessageBoxButton[] { CmdShowMessageBox.MessageBoxButton.NO });
                
                }

            }
            return oResult;
        }


        /// <summary>
        /// This function handles Server Delete Confirm MessageBox closed event to delete the server
        /// </summary>
        /// <returns>
        /// The result object indicating the success of the operation
        /// </returns>
        public Result OnConfirmDeleteServerMsgBoxClosed(params object[] args)
        {
            // Deletes the server only when the box returned YES. The server is loaded by the
            // selected node's last token and deleted, its tree node is removed, child applets are
            // cancelled and the empty form is shown. Each step runs only when the previous ones
            // succeeded.
            Result oResult = Result.Success;
            string sRet = "";

            if ((args != null) && (args.Length > 0))
            {

                sRet = args[0].ToString();
                // The returned argument is compared as text with the name of the YES button value.
                if (sRet == CmdShowMessageBox.MessageBoxButton.YES.ToString())
                {
                    String selectedNodeId = this.GetSelectedNodeId();
                    String lasttoken = this.GetParentKey();


                    IServer oServer = (IServer)this.CompList.GetByID(BatchProcessingApplet.m_Server);
                    oServer.ServerKey = int.Parse(lasttoken);

                    oResult += oServer.LoadByKey();
                    if (oResult.IsSuccess == true)
                    {
                        oResult += oServer.Delete();
                    }

                    if (oResult.IsSuccess == true)
                    {
                        oResult += this.Page.AddCommand(new CmdTreeDeleteNode(BatchProcessingApplet.m_TreeID, selectedNodeId));
                    }

                    if (oResult.IsSuccess == true)
                    {
                        // cancel all child applets if any
                        oResult = this.CancelChildApplets();
                        if (oResult.IsSuccess == true)
                        {
                            this.SaveStateValue("CurrentUCC", "EmptyForm.ascx");

                            // swap new context for remaining events
                            CmdSwapView oCommand;
                            oResult = this.SwapView("UserControlContainer", PagePath + @"/EmptyForm.ascx", out oCommand);
                        }
                    }

                }
            }

            return oResult;
        }

        /// <summary>
        /// This function handles Disable Task event.The event enables to disable task only if there are no subtasks
        /// </summary>
        /// <returns>
        /// None 
        /// </returns>
        public Result OnDisableTask()
        {
            // Disables a top-level task's schedules, refusing while the task still has subtasks.
            // Every schedule whose Task is the selected node's key is set to Disabled and updated.
            // After each successful update, the node text becomes the name with task and schedule
            // status, and the form is reset to the empty view.
            Result oResult = Result.Success;
            string selectedID = this.GetSelectedNodeId();
            string parentKey = GetParentKey();
            DBOperativeCollection oWhereClause = new DBOperativeCollection();
            oWhereClause.Add(new IDOperativeByCommonID("Core.BatchProcessing", "SubBatchTask.ParentKey", ComparisonOperator.Equal, parentKey));

            ISubBatchTaskCollection subTasks = NewComponent(m_Moniker_SubBatchTaskCollection, CurrentUser) as ISubBatchTaskCollection;
            if (subTasks != null)
            {
                oResult += subTasks.LoadSubBatchTasks(oWhereClause);
                if (oResult.IsSuccess == true)
                {
                    if (subTasks.Count > 0)
                    {
                        string m = "";
                        ServerApplication.Strings.LoadLocalString(ref m, this, "CannotDeleteTask");
                        oResult = base.OpenMessageBox(m);
                    }
                    else
                    {
                        DBOperativeCollection oTaskWhereClause = new DBOperativeCollection();
                        oTaskWhereClause.Add(new IDOperativeByCommonID("Core.BatchProcessing", "Schedule.Task", ComparisonOperator.Equal, parentKey));
                        
                        IScheduleCollection taskentries = NewComponent(m_Moniker_ScheduleCollection, CurrentUser) as IScheduleCollection;
                        if (taskentries != null)
                        {
                            oResult += taskentries.LoadScheduledTasks(oTaskWhereClause);
                            if (oResult.IsSuccess == true)
                            {
                                if (taskentries.Count != 0)
                                {
                                    foreach (ISchedule oSchedule in taskentries)
                                    {
                                        oSchedule.ScheduleStatus = BatchScheduleStatus.Disabled;
                                        oResult += oSchedule.Update();
                                        if (oResult.IsSuccess == true)
                                        {
                                            // For example, a task named Import with task status
                                            // Idle and schedule status Disabled gets the node text
                                            // Import (Idle, Disabled).
                                            string nodeText = string.Format("{0} ({1}, {2})", 
                                                oSchedule.Task.TaskName, oSchedule.TaskStatus, oSchedule.ScheduleStatus);
                                            oResult += this.Page.AddCommand(new CmdTreeSetNodeText(BatchProcessingApplet.m_TreeID, selectedID, nodeText));
                                            oResult = this.CancelChildApplets();
                                            if (oResult.IsSuccess == true)
                                            {
                                                CmdSwapView oCommand;
                                                oResult = this.SwapView("UserControlContainer", PagePath + @"/EmptyForm.ascx", out oCommand);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return oResult;
        }

        /// <summary>
        /// This function handles Delete SubTask event
        /// </summary>
        /// <returns>
        /// The object indicating the sucess of the operation
        /// </returns>
        public Result OnDeleteSubTask()
        {
            // Asks for confirmation first; the answer goes to OnConfirmDeleteSubTaskClosed, which
            // performs the delete.
            Result oResult = Result.Success;
            //  Confirm if the user wants to delete subtask
            string m_strMessage = "ConfirmDeleteSubTask";
            oResult += ServerApplication.Strings.LoadLocalString(ref m_strMessage, this, "ConfirmDeleteSubTask");
            oResult += this.OpenMessageBox(m_strMessage, CmdShowMessageBox.MessageBoxType.YESNO, new EventDelegate(OnConfirmDeleteSubTaskClosed),
                new CmdShowMessageBox.MessageBoxButton[] { CmdShowMessageBox.MessageBoxButton.NO });
            return oResult;
        }

        public Result OnConfirmDeleteSubTaskClosed(params object[] obj)
        {
            // On YES, deletes the selected subtask only when it has no subtasks of its own. The
            // link rows joining this child key to its parent node's key are loaded. For each one,
            // the link is deleted, then the child task's schedules, then the task itself; finally
            // the tree node is removed and the empty form shown. Exceptions are shown in an error
            // box.
            Result oResult = Result.Success;
            try
            {
                // The answer is compared with the literal YES; an empty argument array does
                // nothing.
                if (obj.Length > 0 && Converter.CastToString(obj[0]).Equals("YES"))
                {
                    TreeSelectionState oState = this.GetControlValue(BatchProcessingApplet.m_TreeID) as TreeSelectionState;
                    string selectedNodeId = oState.ActionNodeId;
                    string[] strNodeIdTokens = selectedNodeId.Split(new Char[] { ',' });
                    string lasttoken = strNodeIdTokens[strNodeIdTokens.Length - 1];
                    DBOperativeCollection oWhereClause = new DBOperativeCollection();

                    oWhereClause.Add(new IDOperativeByCommonID("Core.BatchProcessing", "SubBatchTask.ParentKey", ComparisonOperator.Equal, lasttoken));

                    ISubBatchTaskCollection subTasks = NewComponent(m_Moniker_SubBatchTaskCollection, CurrentUser) as ISubBatchTaskCollection;
                    if (subTasks != null)
                    {
                        oResult += subTasks.LoadSubBatchTasks(oWhereClause);
                        if (oResult.IsSuccess == true)
                        {
                            if (subTasks.Count > 0)
                            {
                                string m = "";
                                ServerApplication.Strings.LoadLocalString(ref m, this, "CannotDeleteSubTask");
                                oResult = base.OpenMessageBox(m);
                            }
                            else
                            {
                                DBOperativeCollection oWhereClause2 = new DBOperativeCollection();
                                oWhereClause2.Add(new IDOperativeByCommonID("Core.BatchProcessing", "SubBatchTask.ChildKey", ComparisonOperator.Equal, lasttoken));
                                // For Root,Servers,7,42,55 the link is found by ChildKey 55 and
                                // ParentKey 42, the token before the last.
                                oWhereClause2.Add(new IDOperativeByCommonID("Core.BatchProcessing", "SubBatchTask.ParentKey", ComparisonOperator.Equal, strNodeIdTokens[strNodeIdTokens.Length - 2]));

                                oResult += subTasks.LoadSubBatchTasks(oWhereClause2);


                                if (oResult.IsSuccess == true)
                                {
                                    foreach (ISubBatchTask oSubBatchTask in subTasks)
                                    {
                                        //Delete SubBatch Task
                                        ISubBatchTask oSubBatchTask2 = (ISubBatchTask)NewComponent(m_Moniker_SubBatchTask, CurrentUser);
                                        ITask oTask = (ITask)NewComponent(m_Moniker_Task, CurrentUser);
                                        IScheduleCollection oSchedules = (IScheduleCollection)NewComponent(m_Moniker_ScheduleCollection, CurrentUser);

                                        if ((oSubBatchTask2 != null) && (oTask != null))
                                        {
                                            oSubBatchTask2.SubBatchTaskKey = oSubBatchTask.SubBatchTaskKey;
                                            oResult += oSubBatchTask2.LoadByKey();
                                            if (oResult.IsSuccess == true)
                                            {
                                                // The child task key is read from the loaded link
                                                // before that link is deleted.
                                                oTask.TaskKey = oSubBatchTask2.ChildKey.TaskKey;
                                                oResult += oSubBatchTask2.Delete();
                                            }

                                            if (oResult.IsSuccess == true)
                                            {
                                                oResult += oTask.LoadByKey();
                                            }
                                            if (oResult.IsSuccess == true)
                                            {
                                                // The child task's schedules are loaded by task key
                                                // and deleted one by one before the task, stopping
                                                // at the first failed delete. A task without
                                                // schedules goes straight to its own delete.
                                                oSchedules.Task = oTask.TaskKey;
                                                oResult += oSchedules.Load();
                                                if (oResult.IsSuccess == true)
                                                {
                                                    //It is possible that the task was not scheduled.
                                                    foreach (ISchedule oSchedule in oSchedules)
                                                    {
                                                        //Delete Schedule
                                                        oResult += oSchedule.Delete();
                                                        if (oResult.IsSuccess == false)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }

                                            }

                                            if (oResult.IsSuccess == true)
                                            {
                                                //Now we can safely delete the task
                                                oResult += oTask.Delete();
                                            }
                                            else
                                            {
                                                string msg = "";
                                                ServerApplication.Strings.LoadLocalString(ref msg, this, "SubTaskDeleteError");
                                                // When the accumulated result carries code 6012, a
                                                // localized SubTaskDeleteError message is added as
                                                // an error result.
                                                if (oResult.Code == 6012)
                                                {
                                                    oResult += new Result(0, ResultSeverity.Error, msg);
                                                }

                                            }

                                            if (oResult.IsSuccess == true)
                                            {
                                                oResult += this.Page.AddCommand(new CmdTreeDeleteNode(BatchProcessingApplet.m_TreeID, selectedNodeId));
                                                // cancel all child applets if any
                                                oResult = this.CancelChildApplets();
                                                if (oResult.IsSuccess == true)
                                                {
                                                    // swap new context for remaining events
                                                    CmdSwapView oCommand;
                                                    oResult = this.SwapView("UserControlContainer", PagePath + @"/EmptyForm.ascx", out oCommand);
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {

                this.OpenErrorBox(e);

            }
            return oResult;
        }
        #endregion

        #endregion

        #region Populate_Delete_>>--Node functions, Get Server keys, Int32Controls----
        /// <summary>
        /// This function poulates root node foe the Tree
        /// </summary>
        /// <returns>
        /// The result object indicating the success of the operation
        /// </returns>
        private Result PopulateRoot(String strNodeId, String lasttoken)
        {

            // Adds the Servers node under the node being expanded, with an add server context menu
            // entry. It then adds one child per server in the loaded list, skipping servers whose
            // State is delete. Server node ids take the form <strNodeId>,Servers,<serverKey>, for
            // example Root,Servers,7.
            Result oResult = Result.Success;
            string key = strNodeId + "," + BatchProcessingApplet.m_ServerID;

            TreeNodeWeb oNodeWeb = new TreeNodeWeb(key, BatchProcessingApplet.m_ServerID);
            oNodeWeb.IsSortedByText = true;
            oNodeWeb.MightHaveChildren = true;
            
            string toolTip = "ConfiguredTaskServers";
            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref toolTip, this, "ConfiguredTaskServers");
            oNodeWeb.ToolTip = toolTip;

            oNodeWeb.IconUrl = @"none";

            string sAddNewServer = "", sShowAllTask = "", sSetDefaultServer = "", sDeleteServer = "", sAddNewTask = "", sServerStatus = "";
            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref sAddNewServer, this, "AddANewServer");
            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref sShowAllTask, this, "ShowAllTasks");
            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref sSetDefaultServer, this, "SetDefaultServer");
            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref sDeleteServer, this, "DeleteSelectedServer");
            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref sAddNewTask, this, "AddNewTask");
            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref sServerStatus, this, "ServerStatus");

            oNodeWeb.ContextMenu.Add(new MenuCommand(sAddNewServer,@"OnAddNewServer"));
            this.Page.AddCommand(new CmdAddTreeNode(BatchProcessingApplet.m_TreeID, strNodeId, oNodeWeb));

            IServerCollection oServers = (IServerCollection)CompList.GetByID(m_ServerCollection);

            if (oServers != null)
            {
                foreach (IServer oServer in oServers)
                {
                    if (oServer.State != "delete")
                    {
                        key = strNodeId + "," + BatchProcessingApplet.m_ServerID + "," + oServer.ServerKey;

                        oNodeWeb = new TreeNodeWeb(key, oServer.Name);
                        oNodeWeb.MightHaveChildren = true;
                        oNodeWeb.IsSortedByText = true;
                        // The default server gets the checked icon and no set-default or delete
                        // menu entries; every other server gets both entries.
                        if (oServer.IsDefault == true)
                        {
                            oNodeWeb.IconUrl = @"checked";
                        }
                        else
                        {
                            oNodeWeb.IconUrl = @"none";
                        }
                        oNodeWeb.ContextMenu.Add(new MenuCommand(sServerStatus, @"OnShowServerStatus"));
                        oNodeWeb.ContextMenu.Add(new MenuCommand(sShowAllTask, @"OnShowAllTasks"));
                        oNodeWeb.ContextMenu.Add(new MenuCommand(sAddNewTask, @"OnAddNewTask"));
                        if (oServer.IsDefault == false)
                        {
                            oNodeWeb.ContextMenu.Add(new MenuCommand(sSetDefaultServer, @"OnSetDefaultServer"));
                        }
                        if (oServer.IsDefault == false)
                        {
                            oNodeWeb.ContextMenu.Add(new MenuCommand(sDeleteServer, @"OnDeleteServer"));
                        }

                        this.Page.AddCommand(new CmdAddTreeNode(BatchProcessingApplet.m_TreeID, strNodeId + "," + BatchProcessingApplet.m_ServerID, oNodeWeb));
                    }
                }
            }
            return oResult;
        }

        /// <summary>
        /// This function poulates Task detail for the Tree
        /// </summary>
        /// <returns>
        /// The result object indicating the success of the operation
        /// </returns>
        private Result PopulateTask(String strNodeId, String lasttoken, Boolean showAll)
        {
            // Loads the top-level tasks scheduled on a server and adds a node for each under
            // strNodeId. A task counts as top-level when its key appears in no subtask link's
            // ChildKey, and with showAll false only Scheduled schedules qualify. Tasks come sorted
            // by key, and only tasks with at least one schedule and an associated schedule get a
            // node.
            Result oResult = Result.Success;
            string key;
            TreeNodeWeb oNodeWeb;

            int maximumTrees = Welririx.Core.ServerApplication.SysConfig.MaximumUnPagedLookups;
            int iTreeCounter = 0;

            string AddSubTask = "AddNewSubTask";
            string DisableTask = "DisableSelectedSubTask";
            string ResetTask = "Reset To Idle";
            string taskscheduleStatus = "ScheduleStatus";

            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref AddSubTask, this, "AddNewSubTask");
            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref DisableTask, this, "DisableSelectedSubTask");
            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref ResetTask, this, "ResetToIdle");
            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref taskscheduleStatus, this, "ScheduleStatus");

            ISubBatchTaskCollection oAllSubTasks = ServerApplication.NewComponent<ISubBatchTaskCollection>(CurrentUser);
            DBOperativeCollection oDBSortOrder = new DBOperativeCollection();
            oDBSortOrder.Add(new IDOperativeByCommonID("Core.BatchProcessing", "Task.TaskKey", OrderByDirection.Ascending));

            //Looking for top level tasks only: tasks that do not have parents.
            DBOperativeCollection oWhere = new DBOperativeCollection();
            oWhere.Add(new IDOperativeByCommonID("Core.BatchProcessing", "Task.Schedule.Server", ComparisonOperator.Equal, lasttoken));
            DBOperativeCollection oChildTaskKeys = new DBOperativeCollection();
            oChildTaskKeys.Add(new IDOperativeByCommonID("Core.BatchProcessing", "SubBatchTask.ChildKey.TaskKey"));
            DBSubQuery sq = new DBSubQuery(oChildTaskKeys);
            oWhere.Add(new IDOperativeByCommonID("Core.BatchProcessing", "Task.TaskKey", ComparisonOperator.NotIn, sq));
            if (!showAll)
            {
                oWhere.Add(new IDOperativeByCommonID("Core.BatchProcessing", "Task.Schedule.ScheduleStatus",
                    ComparisonOperator.Equal, (int)BatchScheduleStatus.Scheduled));
            }

            ITaskCollection oTasks = NewComponent<ITaskCollection>(CurrentUser);
            oResult = oTasks.Load(null, oWhere, oDBSortOrder, true, true);
            int scheduleCount = 0;
            ISchedule oSchedule = null;
            try
            {
                if (oResult.IsSuccess == true)
                {
                    foreach (ITask oTask in oTasks)
                    {
                        // The counter stops the list once it exceeds MaximumUnPagedLookups. With a
                        // limit of 100, the 101st task puts a TooManyRecords message on the node
                        // and ends the loop, so at most 100 tasks are examined.
                        iTreeCounter++;
                        if (iTreeCounter > maximumTrees)
                        {
                            string msg = "";
                            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref msg, this, "TooManyRecords");
                            msg = string.Format(msg, maximumTrees);
                            CmdTreeSetNodeMessage oCmdMessage = new CmdTreeSetNodeMessage(BatchProcessingApplet.m_TreeID, strNodeId, msg);
                            this.Page.AddCommand(oCmdMessage);
                            break;
                        }

                        key = strNodeId + "," + (oTask.TaskKey);
                        // scheduleCount is passed by reference and is written again for each task
                        // before it is checked.
                        oResult += oTask.Schedule.GetDatabaseCount(ref scheduleCount);
                        if (oResult.IsSuccess == true && scheduleCount > 0)
                        {
                            oResult += oTask.GetAssociatedSchedule(ref oSchedule);
                            if (oResult.IsSuccess == true && oSchedule != null)
                            {
                                //  Make sure to show status of task  -- showAll = true shows all tasks in list  
                                BatchTaskStatus taskStatus = oSchedule.TaskStatus;
                                BatchScheduleStatus scheduleStatus = oSchedule.ScheduleStatus;
                                if (showAll == true)
                                {
                                    // With showAll, nodes also show the schedule status, for
                                    // example name (Idle, Scheduled); the filtered list shows only
                                    // the task status.
                                    oNodeWeb = new TreeNodeWeb(key, oTask.TaskName + " (" + taskStatus + ", " + scheduleStatus + ")");
                                }
                                else
                                {
                                    oNodeWeb = new TreeNodeWeb(key, oTask.TaskName + " (" + taskStatus + ")");
                                }

                                string strTaskKey = oTask.TaskKey.ToString();
                                // GetSubTaskCount reloads the shared oAllSubTasks collection with
                                // this task's child links, so the expand marker appears only for
                                // tasks that have subtasks.
                                oNodeWeb.MightHaveChildren = (GetSubTaskCount(oAllSubTasks, strTaskKey) > 0);
                                oNodeWeb.IsSortedByText = false;

                                //  Show the icon in the proper state
                                oNodeWeb.IconUrl = @"none";

                                //  Display the appropriate context menu
                                oNodeWeb.ContextMenu.Add(new MenuCommand(AddSubTask, @"OnAddNewSubTask")); 
                                oNodeWeb.ContextMenu.Add(new MenuCommand(DisableTask, @"OnDisableTask")); 
                                if (taskStatus != BatchTaskStatus.Idle)
                                {
                                    // Reset to idle is offered only for tasks whose status is not
                                    // Idle.
                                    oNodeWeb.ContextMenu.Add(new MenuCommand(ResetTask, @"OnResetToIdle")); 
                                }
                                oNodeWeb.ContextMenu.Add(new MenuCommand(taskscheduleStatus, @"OnShowScheduleStatus")); 
                                this.Page.AddCommand(new CmdAddTreeNode(BatchProcessingApplet.m_TreeID, strNodeId, oNodeWeb));
                            }
                        }
                    }
                }
                
            }
            catch (Exception e)
            {
                // GetSubTaskCount throws ResultException on a failed load; that exception and any
                // other end up here as a single error result.
                oResult = new Result(-1, ResultSeverity.Error, e);
            }

            return oResult;
        }


        /// <summary>
        /// This function poulates SubBatchTasks for the Tree
        /// </summary>
        /// <returns>
        /// The result object indicating the success of the operation
        /// </returns>
        private Result PopulateSubBatchTask(String strNodeId, String lasttoken)
        {
            // Adds one node per subtask link whose ParentKey is the given task key and recurses
            // into each child, so the whole subtree below the expanded node is built in one pass.
            // Node ids append the child task key, so Root,Servers,7,42 expands to
            // Root,Servers,7,42,55 and deeper. The MaximumUnPagedLookups limit is counted
            // separately within each call, that is, per level.
            Result oResult = Result.Success;
            string key;
            TreeNodeWeb oNodeWeb;
            int maximumTrees = Welririx.Core.ServerApplication.SysConfig.MaximumUnPagedLookups;
            int iTreeCounter = 0;

            string AddSubTask = "SubTaskAddition";
            string DisableSubTask = "SubTaskDeletion";
            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref AddSubTask, this, "SubTaskAddition");
            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref DisableSubTask, this, "SubTaskDeletion");

            ISubBatchTaskCollection oSubBatchTask = (ISubBatchTaskCollection)ServerApplication.NewComponent(m_Moniker_SubBatchTaskCollection, CurrentUser);
            DBOperativeCollection oWhere = new DBOperativeCollection();
            oWhere.Add(new IDOperativeByCommonID("Core.BatchProcessing", "SubBatchTask.ParentKey", ComparisonOperator.Equal, lasttoken));
            oResult = oSubBatchTask.Load(oWhere);
            foreach (ISubBatchTask oSubTask in oSubBatchTask)
            {

                iTreeCounter++;

                if (iTreeCounter > maximumTrees)
                {
                    string msg = "";
                    Welririx.Core.ServerApplication.Strings.LoadLocalString(ref msg, this, "TooManyRecords");
                    msg = string.Format(msg, maximumTrees);
                    CmdTreeSetNodeMessage oCmdMessage = new CmdTreeSetNodeMessage(BatchProcessingApplet.m_TreeID, strNodeId, msg);
                    this.Page.AddCommand(oCmdMessage);
                    break;
                }

                key = strNodeId + "," + ((oSubTask.ChildKey.TaskKey));

                oNodeWeb = new TreeNodeWeb(key, oSubTask.ChildKey.TaskName);

                // MightHaveChildren is false because the recursive call below already adds any
                // children of this node.
                oNodeWeb.MightHaveChildren = false;
                oNodeWeb.IsSortedByText = false;

                //  Show the icon in the proper state
                oNodeWeb.IconUrl = @"none";

                //  Display the appropriate context menu
                oNodeWeb.ContextMenu.Add(new MenuCommand(AddSubTask, @"OnAddNewSubTask"));  // Add New Subtask
                oNodeWeb.ContextMenu.Add(new MenuCommand(DisableSubTask, @"OnDeleteSubTask"));  // Delete the selected Subtask
                this.Page.AddCommand(new CmdAddTreeNode(BatchProcessingApplet.m_TreeID, strNodeId, oNodeWeb));

                oResult += PopulateSubBatchTask(key, oSubTask.ChildKey.TaskKey.ToString());
            }

            return oResult;
        }
        
        /// <summary>
        /// This function get sub task count
        /// </summary>
        /// <returns>
        /// subtask count
        /// </returns>
        private int GetSubTaskCount(ISubBatchTaskCollection subTasks, string taskKey)
        {
            // Clears the passed collection, reloads it with the links whose ParentKey is taskKey
            // and returns their count. The caller passes one collection for all tasks, so its
            // contents reflect only the most recent call. A failed load throws ResultException.
            Result oResult = Result.Success;
            subTasks.Clear();

            DBOperativeCollection oWhereClause = new DBOperativeCollection();
            oWhereClause.Add(new IDOperativeByCommonID("Core.BatchProcessing", "SubBatchTask.ParentKey", ComparisonOperator.Equal, taskKey));
            oResult = subTasks.Load(oWhereClause);
            if (!oResult.IsSuccess)
            {
                throw new ResultException(oResult);
            }

            return subTasks.Count;
        }
        #endregion
        
        #region Get task moniker, save, load functions...
        /// <summary>
        /// Reads the available task name posted under the stored prefix plus ebAvailableTasks. It
        /// returns that task's moniker with the task type appended as the last dotted segment,
        /// which the callers split apart again.
        /// </summary>
        private string GetTaskMoniker(string decoratorID)
        {
            //  Get the chosen task moniker
            String taskName = (string)this.GetControlValue((string)GetStateValue(decoratorID) + "ebAvailableTasks");

           return TaskHelper.GetTaskMonikerWithTaskType(taskName, this, CurrentUser);
        }
        /// <summary>
        /// This function Saves SubBatchTask Information
        /// </summary>
        /// <returns></returns>
        private Result SaveSubBatchTaskInfo()
        {
            // Saves the subtask form. A validation failure returns success with nothing saved, and
            // an unknown task name returns an informational TaskNotExists result. In Add state, a
            // new task, its link to the selected node's task and a schedule on the current server
            // are created in one transaction, then the editor's configuration is stored. In Update
            // state, the loaded task's condition is refreshed, the task is updated and the tree
            // node is replaced.
            Result oResult = Result.Success;
            try
            {
                if (ValidatePageControls() == false)
                {
                    return oResult;
                }
                string fieldName = this.GetControlName(@"ebAvailableTasks");
                string name = (string)GetControlValue(fieldName);

                TaskConfigElement cfg = null;
                bool b = TaskHelper.GetTaskWithName(name, out cfg, CurrentUser);
                if (!b)
                {
                    String msg = "";
                    ServerApplication.Strings.LoadLocalString(ref msg, this, "TaskNotExists");
                        
                    return new Result(-1, ResultSeverity.Info, String.Format(msg, name));
                }
            
                string selectedID = GetSelectedNodeId();
                string[] strNodeIdTokens = selectedID.Split(new Char[] { ',' });
                // The selected node is the parent of the new subtask, so its last token becomes
                // the link's ParentKey.
                string lasttoken = strNodeIdTokens[strNodeIdTokens.Length - 1];
                if ((string)GetStateValue("CurrentState") == "Add")
                {
                    //add new subtask
                    ITask oTask = (ITask)NewComponent(m_Moniker_Task, CurrentUser);
                    ISubBatchTask oSubBatchTask = (ISubBatchTask)NewComponent(m_Moniker_SubBatchTask, CurrentUser);
                    if ((oTask != null) && (oSubBatchTask != null))
                    {
                        //a.	Set new task name
                        oTask.TaskName = (string)GetControlValue((string)GetStateValue("SubTaskPageDecoratorID") + "ebTaskName");
                    
                        //b.Set tasktype
                        string monikerClass = GetTaskMoniker("SubTaskPageDecoratorID");
                        // GetTaskMoniker returns the moniker plus the type: for A.B.C.5 the task
                        // type is 5, the stored moniker is A.B.C and the parent moniker is A.B.
                        string[] monikerParts = monikerClass.Split('.');
                        string sTaskType = monikerParts[monikerParts.Length - 1];

                        string parentsMonikerClass = string.Join(".", monikerParts, 0, monikerParts.Length - 2);

                        oTask.Moniker = string.Join(".", monikerParts, 0, monikerParts.Length - 1);
                        oTask.TaskType = sTaskType;

                        oTask.ContinueOnError = ((bool)GetControlValue((string)GetStateValue("SubTaskPageDecoratorID") + "chkContinueOnError"));

                       
                        string uccMoniker = TaskHelper.GetUccMoniker(oTask.Moniker, sTaskType, parentsMonikerClass);

                        if (uccMoniker == null)
                        {
                            return TaskHelper.ShowInvalidUCCError(this);
                        }

                        //e.	If Use Calendar is checked set the task’s calendar configuration to true
                        if (this.isUseCalendarChecked())
                        {
                            oTask.UseCalendar = this.isUseCalendarChecked();
                        }

                        //c.	Save the server key, subtask key, and child task key
                        oResult += this.CurrentUser.BeginTransaction("BatchProcessingApplet_AddTask");

                        // Task, link and schedule are added inside the
                        // BatchProcessingApplet_AddTask transaction. The task is added first
                        // because its new key is written into the link and the schedule. Any
                        // failure or exception rolls the transaction back; success marks the
                        // applet clean and commits.
                        if (oResult.IsSuccess == true)
                        {
                            try
                            {
                                if (oResult.IsSuccess == true)
                                {
                                    oResult += oTask.Add();
                                }

                                if (oResult.IsSuccess == true)
                                {
                                    oSubBatchTask.ChildKey.TaskKey = oTask.TaskKey;
                                    oSubBatchTask.ParentKey = System.Convert.ToInt32(lasttoken);
                                    oResult += oSubBatchTask.Add();
                                }

                                // The schedule ties the new task to a server. Its key comes from
                                // the ServerKey property, which prefers the stored ServerKey state
                                // value and otherwise reads index 2 of the selected node id.
                                ISchedule oSchedule = ServerApplication.NewComponent<ISchedule>();
                                if (oResult.IsSuccess == true)
                                {
                                    //d.	Associate the task to its parent task
                                    oSchedule.Task = oTask;
                                    oSchedule.Server.ServerKey = this.ServerKey;
                                    oResult += oSchedule.Add();
                                }

                                // The condition editor's OnValidate receives the new schedule key.
                                // Its configuration is read only when validation returns
                                // Information severity, and the task is updated only when that
                                // configuration differs from the stored condition.
                                if ((oResult.IsSuccess == true) && (!oTask.UseCalendar))
                                {
                                    //f.	Get TimeScheduleControl’s condition and set this to the task icondition
                                    VisualDelegate oChild = this.FindChild(uccMoniker);

                                    // Check the applet's moniker to make sure it's the same moniker associated with the uccMoniker
                                    if (oChild != null)
                                    {
                                        // The child found under uccMoniker is validated only when
                                        // its own moniker matches exactly; CompareTo returns 0
                                        // only for identical text.
                                        if (oChild.Moniker.CompareTo(uccMoniker) == 0)
                                        {
                                            oResult = this.CallChildApplet(oChild, "OnValidate", oSchedule.ScheduleKey);
                                        }

                                        if ((oResult.IsSuccess == true) && (oResult.Severity == ResultSeverity.Information))
                                        {
                                            VisualApplet oApplet = null;
                                            oResult = this.GetChildApplet(uccMoniker, out oApplet);

                                            ITaskApplet oTaskApplet = (ITaskApplet)oApplet;
                                            string conditionConfig = oTaskApplet.TaskConfig;
                                            if ((string.Compare(conditionConfig, oTask.Condition) != 0) &&
                                                oResult.IsSuccess)
                                            {
                                                oTask.Condition = conditionConfig;
                                                oResult += oTask.Update();
                                            }
                                        }
                                    }
                                }

                                if (oResult.IsSuccess == true)
                                {
                                    this.IsClean = true;
                                    oResult += this.CurrentUser.CommitTransaction("BatchProcessingApplet_AddTask");
                                }
                                else
                                {
                                    oResult += this.CurrentUser.RollBackTransaction("BatchProcessingApplet_AddTask");
                                }
                            }
                            catch (Exception e)
                            {
                                oResult += new Result(0, ResultSeverity.Error, e);
                                oResult += this.CurrentUser.RollBackTransaction("BatchProcessingApplet_AddTask");
                            }
                        }
 
                        if (oResult.IsSuccess == true)
                        {
                            //h.	Populate the immediate SubTask node, and select it.
                            String key = selectedID + "," + oTask.TaskKey;
                            // The new subtask node id is the selected id plus the new task key.
                            // The node is added under the selected node and then selected.
                            TreeNodeWeb oNodeWeb = new TreeNodeWeb(key, oTask.TaskName);
                            oNodeWeb.IconUrl = @"none";

                            string strAdd = "NewSubTaskAddition";
                            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref strAdd, this, "NewSubTaskAddition");
                            oNodeWeb.ContextMenu.Add(new MenuCommand(strAdd, @"OnAddNewSubTask")); 

                            string strDisable = "NewSubTaskDeletion";
                            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref strDisable, this, "NewSubTaskDeletion");
                            oNodeWeb.ContextMenu.Add(new MenuCommand(strDisable, @"OnDeleteSubTask"));  

                            oNodeWeb.MightHaveChildren = false;
                            oResult += this.Page.AddCommand(new CmdAddTreeNode(BatchProcessingApplet.m_TreeID, selectedID, oNodeWeb));
                            oResult += this.Page.AddCommand(new CmdTreeSelectNode(BatchProcessingApplet.m_TreeID, oNodeWeb.NodeId));
                        }
                    }
                }
                else if ((string)GetStateValue("CurrentState") == BatchProcessingApplet.m_UpdateState)
                {
                    //update subtask
                    this.IsClean = true;
                    // Update path, where the shared task holds the subtask's task loaded by
                    // LoadSubTask. The editor's validated configuration replaces the condition and
                    // the task is updated. The node is then replaced with one built from the
                    // parent id and task key, carrying the current name and the add and delete
                    // menu entries.
                    ITask oTask = (ITask)this.CompList.GetByID(BatchProcessingApplet.m_Task);
                    ISubBatchTask oSubBatchTask = (ISubBatchTask)NewComponent(m_Moniker_SubBatchTask, CurrentUser);
                    if ((oTask != null) && (oSubBatchTask != null))
                    {
                        //find existing condition
                        string monikerClass = oTask.Moniker;
                        string[] monikerParts = monikerClass.Split('.');
                        string parentsMonikerClass = string.Join(".", monikerParts, 0, monikerParts.Length - 1);
                        string sTaskType = oTask.TaskType;

                        string uccMoniker = TaskHelper.GetUccMoniker(monikerClass, sTaskType, parentsMonikerClass);

                        if (uccMoniker == null)
                        {
                            return TaskHelper.ShowInvalidUCCError(this);
                        }


                        if (oTask.UseCalendar == false)
                        {
                            //f.	Get TimeScheduleControl’s condition and set this to the task icondition
                            VisualDelegate oChild = this.FindChild(uccMoniker);

                            // Check the applet's moniker to make sure it's the same moniker associated with the uccMoniker
                            if (oChild != null)
                            {
                                if (oChild.Moniker.CompareTo(uccMoniker) == 0)
                                {
                                    oResult = this.CallChildApplet(oChild, "OnValidate");
                                }

                                if ((oResult.IsSuccess == true) && (oResult.Severity == ResultSeverity.Information))
                                {
                                    VisualApplet oApplet = null;
                                    oResult = this.GetChildApplet(uccMoniker, out oApplet);

                                    ITaskApplet oTaskApplet = (ITaskApplet)oApplet;
                                    oTask.Condition = oTaskApplet.TaskConfig;
                                }
                            }
                        }
                        
                        if (oResult.IsSuccess == true)
                        {
                            oResult += oTask.Update();
                        }
                        // For Root,Servers,7,42,55 the parent id is Root,Servers,7,42, so the
                        // replacement id is the same path rebuilt with the task key.
                        string parentNodeId = String.Join(",", strNodeIdTokens, 0, strNodeIdTokens.Length - 1);

                        TreeNodeWeb oNodeWeb = new TreeNodeWeb(parentNodeId + "," + oTask.TaskKey, oTask.TaskName);
                        oNodeWeb.IconUrl = @"none";

                        string strAdd = "Add";
                        Welririx.Core.ServerApplication.Strings.LoadLocalString(ref strAdd, this, "Add");
                        oNodeWeb.ContextMenu.Add(new MenuCommand(strAdd, @"OnAddNewSubTask"));  // add a new task

                        string strDeleted = "Delete";
                        Welririx.Core.ServerApplication.Strings.LoadLocalString(ref strDeleted, this, "Delete");
                        oNodeWeb.ContextMenu.Add(new MenuCommand(strDeleted, @"OnDeleteSubTask"));  // delete this task
                        oResult += this.Page.AddCommand(new CmdTreeReplaceNode(BatchProcessingApplet.m_TreeID, selectedID, oNodeWeb));
                    }
                }
            }
            catch (Exception e)
            {

                this.OpenErrorBox(e);

            }
            return oResult;
        }

        /// <summary>
        /// This function Saves Task Information
        /// </summary>
        /// <returns></returns>
        private Result SaveTaskInfo()
        {
            // Saves the task form after page validation and a task name check. In Add state, the
            // time schedule, task and schedule are created in one transaction and a tree node is
            // added. In Update state, the time schedule is saved and its next date reset, the
            // task's name and condition are refreshed, and task and schedule are updated.
            Result oResult = Result.Success;
            try
            {
                if (ValidatePageControls() == false)
                {
                    return oResult;
                }
                string fieldName = this.GetControlName(@"ebAvailableTasks");
                string name = (string)GetControlValue(fieldName);

                // get the task configuration applet based on the script
                TaskConfigElement cfg = null;
                bool bRet = TaskHelper.GetTaskWithName(name, out cfg, CurrentUser);

                if (!bRet)
                {
                    String msg = "";
                    ServerApplication.Strings.LoadLocalString(ref msg, this, "TaskNotExists");

                    return new Result(-1, ResultSeverity.Info, String.Format(msg, name));
                }

                //CR183422 - Add support for BatchTask to run immediately
                bool onceScheduling = false;

                string selectedValue = this.GetControlValue(this.GetControlName("ddFrequency")) as string;

                // The frequency drop-down decides where the time schedule comes from. Once builds
                // a single-run time schedule on the shared schedule; any other value validates the
                // time scheduling child applet and reads its primary key.
                if (selectedValue == "Once")
                {
                    onceScheduling = true;
                }

                int timeScheduleKey = 0;

                ISchedule oSchedule = (ISchedule)this.CompList.GetByID(BatchProcessingApplet.m_Schedule);
                ITask oTask = (ITask)this.CompList.GetByID(BatchProcessingApplet.m_Task);

                if ((oTask != null) && (oSchedule != null))
                {
                    if ((string)GetStateValue("CurrentState") == "Add")
                    {
                        oTask.TaskName = (string)this.GetControlValue((string)GetStateValue("TaskPageDecoratorID") + "ebTaskName");

                        // Steps run in order inside BatchProcessingApplet_AddTask: the time
                        // schedule, then the task, whose key is needed next. Then comes the
                        // schedule linking task, time schedule and server, and finally the
                        // condition editor. A failure anywhere rolls back; success marks the
                        // applet clean and commits.
                        oResult += this.CurrentUser.BeginTransaction("BatchProcessingApplet_AddTask");
                        if (oResult.IsSuccess == true)
                        {
                            try
                            {
                                //CR183422 - Add support for BatchTask to run immediately

                                if (onceScheduling)
                                {
                                    oSchedule.TimeSchedule.ScheduleType = TimeScheduleType.Once;

                                    oResult = oSchedule.TimeSchedule.Add();

                                    if (oResult.IsSuccess == true)
                                    {
                                        timeScheduleKey = oSchedule.TimeSchedule.TimeScheduleKey;
                                    }
                                }
                                else
                                {

                                    oResult = this.SaveTimeSchedule();

                                    // GetTimeScheduleKey returns 0 when no time scheduling child
                                    // exists or the child has no primary key.
                                    timeScheduleKey = this.GetTimeScheduleKey();

                                }

                                if (oResult.IsSuccess == true)
                                {
                                    string monikerClass = GetTaskMoniker("TaskPageDecoratorID");

                                    string[] monikerParts = monikerClass.Split('.');
                                    // For a moniker A.B.C.5, the type is 5 and the parent is A.B.
                                    // The class A.B.C is used both for the editor applet name and
                                    // for the stored task moniker.
                                    string sTaskType = monikerParts[monikerParts.Length - 1];
                                    string parentsMonikerClass = string.Join(".", monikerParts, 0, monikerParts.Length - 2);
                                    string absMonikerClass = string.Join(".", monikerParts, 0, monikerParts.Length - 1);
                                    string uccAppletName = TaskHelper.GetUccAppletName(absMonikerClass, sTaskType);
                                    string uccMoniker = TaskHelper.GetUccMoniker(absMonikerClass, sTaskType, parentsMonikerClass);

                                    if (uccMoniker == null)
                                    {
                                        // The transaction is rolled back here directly because
                                        // this early return skips the commit and rollback below.
                                        this.CurrentUser.RollBackTransaction("BatchProcessingApplet_AddTask");
                                        return TaskHelper.ShowInvalidUCCError(this);
                                    }

                                    oTask.TaskType = sTaskType;
                                    oTask.Moniker = string.Join(".", monikerParts, 0, monikerParts.Length - 1);
                                    // The editor applet name is stored only for tasks that do not
                                    // use the calendar.
                                    if (!oTask.UseCalendar)
                                    {
                                        oTask.UccappletName = uccAppletName;
                                    }

                                    if (oResult.IsSuccess == true)
                                    {
                                        oResult += oTask.Add();
                                    }

                                    if (oResult.IsSuccess == true)
                                    {
                                        oSchedule.Task.TaskKey = oTask.TaskKey;
                                        oSchedule.TimeSchedule.TimeScheduleKey = timeScheduleKey;
                                        // The server key comes from the ServerKey property, which
                                        // reads the value OnAddNewTask stored from the selected
                                        // server node.
                                        oSchedule.Server.ServerKey = this.ServerKey;
                                        oResult += oSchedule.Add();
                                    }

                                    if ((oResult.IsSuccess == true) && (!this.isUseCalendarChecked()))
                                    {
                                        //Get TimeScheduleControl’s condition and set this to the task icondition
                                        VisualDelegate oChild = this.FindChild(uccMoniker);

                                        // Check the applet's moniker to make sure it's the same moniker associated with the uccMoniker
                                        if (oChild != null)
                                        {
                                            if (oChild.Moniker.CompareTo(uccMoniker) == 0)
                                            {
                                                oResult = this.CallChildApplet(oChild, "OnValidate", oSchedule.ScheduleKey);
                                            }

                                            if ((oResult.IsSuccess == true) && (oResult.Severity == ResultSeverity.Information))
                                            {
                                                VisualApplet oApplet = null;
                                                oResult = this.GetChildApplet(uccMoniker, out oApplet);

                                                ITaskApplet oTaskApplet = (ITaskApplet)oApplet;
                                                string conditionConfig = oTaskApplet.TaskConfig;
                                                if ((string.Compare(conditionConfig, oTask.Condition) != 0) &&
                                                    oResult.IsSuccess)
                                                {
                                                    oTask.Condition = conditionConfig;
                                                    oResult += oTask.Update();
                                                }
                                            }
                                        }
                                    }
                                }

                                if (oResult.IsSuccess == true)
                                {
                                    this.IsClean = true;
                                    oResult += this.CurrentUser.CommitTransaction("BatchProcessingApplet_AddTask");
                                }
                                else
                                {
                                    oResult += this.CurrentUser.RollBackTransaction("BatchProcessingApplet_AddTask");
                                }
                            }
                            catch (Exception e)
                            {
                                oResult += new Result(0, ResultSeverity.Error, e);
                                oResult += this.CurrentUser.RollBackTransaction("BatchProcessingApplet_AddTask");
                            }
                        }

                        // Clear components if add fails
                        if (oResult.HasFailed)
                        {
                            // Clearing after a failed add leaves the shared components empty, so a
                            // retry starts from nothing rather than from partly set values.
                            oSchedule.Clear();
                            oTask.Clear();
                            oTask.TaskName = String.Empty;
                        }

                        if (oResult.IsSuccess == true)
                        {
                            // The new node goes under the tree's action node, which is the server
                            // node the add started from, and shows the name with the task status.
                            // It is selected right after being added.
                            TreeSelectionState oState = this.GetControlValue(BatchProcessingApplet.m_TreeID) as TreeSelectionState;
                            string strNodeId = oState.ActionNodeId;
                            string key = strNodeId + "," + oTask.TaskKey;
                            string strTaskStatus = oSchedule.TaskStatus.ToString();
                            TreeNodeWeb oNodeWeb = new TreeNodeWeb(key, oTask.TaskName + " (" + strTaskStatus + ")");
                            oNodeWeb.IconUrl = @"none";

                            string strAdd = "SaveTaskInfoAdd";
                            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref strAdd, this, "SaveTaskInfoAdd");
                            oNodeWeb.ContextMenu.Add(new MenuCommand(strAdd, @"OnAddNewSubTask"));  // Add new Subtask

                            string strDisable = "SaveTaskInfoDisable";
                            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref strDisable, this, "SaveTaskInfoDisable");
                            oNodeWeb.ContextMenu.Add(new MenuCommand(strDisable, @"OnDisableTask"));  // Disable the selected Task

                            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref strDisable, this, "ScheduleStatus");
                            oNodeWeb.ContextMenu.Add(new MenuCommand(strDisable, @"OnShowScheduleStatus"));

                            oNodeWeb.MightHaveChildren = false;
                            oResult += this.Page.AddCommand(new CmdAddTreeNode(BatchProcessingApplet.m_TreeID, strNodeId, oNodeWeb));
                            oResult += this.Page.AddCommand(new CmdTreeSelectNode(BatchProcessingApplet.m_TreeID, oNodeWeb.NodeId));
                        }
                    }
                    else if ((string)GetStateValue("CurrentState") == BatchProcessingApplet.m_UpdateState)
                    {
                        this.IsClean = true;

                        // Once updates the existing time schedule in place with the Once type;
                        // otherwise the time scheduling child is validated and its primary key
                        // read.
                        if (onceScheduling)
                        {
                            oSchedule.TimeSchedule.ScheduleType = TimeScheduleType.Once;

                            oResult = oSchedule.TimeSchedule.Update();

                            if (oResult.IsSuccess == true)
                            {
                                timeScheduleKey = oSchedule.TimeSchedule.TimeScheduleKey;
                            }
                        }
                        else
                        {

                            oResult = this.SaveTimeSchedule();
                            if (oResult.IsSuccess)
                            {
                                timeScheduleKey = this.GetTimeScheduleKey();
                            }
                        }

                        if (oResult.IsSuccess == true)
                        {
                            // The saved time schedule is reloaded by key, and its next schedule
                            // date is set to its starting date before it is updated. A missing
                            // record skips the update.
                            ITimeSchedule ts = (ITimeSchedule)NewComponent(m_Moniker_TimeSchedule, CurrentUser);
                            if (ts != null)
                            {
                                ts.TimeScheduleKey = timeScheduleKey;
                                oResult += ts.LoadByKey();
                                if (oResult.IsSuccess == true && (oResult.IsNoDataFound == false))
                                {
                                    ts.NextScheduleDate = ts.StartingDate;
                                    if (oResult.IsSuccess)
                                    {
                                        oResult += ts.Update();
                                    }
                                }
                            }
                        }

                        if (oResult.IsSuccess == true)
                        {

                            // The name is read again from the form. The condition is refreshed
                            // from the editor only for non-calendar tasks whose editor moniker
                            // matches.
                            oTask.TaskName = (string)this.GetControlValue((string)GetStateValue("TaskPageDecoratorID") + "ebTaskName");
                            string monikerClass = oTask.Moniker;
                            string[] monikerParts = monikerClass.Split('.');
                            string parentsMonikerClass = string.Join(".", monikerParts, 0, monikerParts.Length - 1);
                            string sTaskType = oTask.TaskType;

                            string uccMoniker = TaskHelper.GetUccMoniker(monikerClass, sTaskType, parentsMonikerClass);

                            if (uccMoniker == null)
                            {
                                return TaskHelper.ShowInvalidUCCError(this);
                            }

                            VisualDelegate oChild = this.FindChild(uccMoniker);

                            // Check the applet's moniker to make sure it's the same moniker associated with the uccMoniker
                            if (oChild != null && (!oTask.UseCalendar))
                            {
                                if (oChild.Moniker.CompareTo(uccMoniker) == 0)
                                {
                                    oResult = this.CallChildApplet(oChild, "OnValidate");
                                }

                                if ((oResult.IsSuccess == true) && (oResult.Severity == ResultSeverity.Information))
                                {
                                    VisualApplet oApplet = null;
                                    oResult = this.GetChildApplet(uccMoniker, out oApplet);

                                    ITaskApplet oTaskApplet = (ITaskApplet)oApplet;
                                    oTask.Condition = oTaskApplet.TaskConfig;
                                }
                            }

                            if (oResult.IsSuccess == true)
                            {
                                oResult += oTask.Update();
                            }
                            if (oResult.IsSuccess == true)
                            {
                                oSchedule.Task.TaskKey = oTask.TaskKey;
                                oSchedule.TimeSchedule.TimeScheduleKey = timeScheduleKey;
                                // The server key is parsed from the ServerKey state value that
                                // OnTreeSelect stored for the selected task node.
                                oSchedule.Server.ServerKey = Int32.Parse((string)this.GetStateValue("ServerKey"));
                                oResult += oSchedule.Update();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {

                this.OpenErrorBox(e);

            }
            return oResult;
        }

        /// <summary>
        /// This function Saves Server Information for Server application
        /// </summary>
        /// <returns></returns>
        private Result SaveServerInfo()
        {
            // Saves the server form. Add adds the shared server, appends it to the server list,
            // refreshes the page and opens a fresh add form. Update saves the loaded server,
            // rebuilds the components and server list, and reselects the edited node. A null
            // server saves nothing.
            Result oResult = Result.Success;
            IServer oServer = (IServer)this.CompList.GetByID(BatchProcessingApplet.m_Server);
            IServerCollection oServers = (IServerCollection)this.CompList.GetByID(BatchProcessingApplet.m_ServerCollection);
            if (oServer != null && (string)GetStateValue("CurrentState") == "Add")
            {
                oResult += oServer.Add();

                // update the server collection
                oResult += oServers.Add(oServer);
                if (oResult.IsSuccess == true)
                {
                    // OnRefresh rebuilds the components, so the following OnAddNewServer clears
                    // the newly created server component rather than the one just saved.
                    this.OnRefresh();
                    this.OnAddNewServer();
                }
            }
            else if ((oServer != null))
            {
                if ((string)GetStateValue("CurrentState") == BatchProcessingApplet.m_UpdateState)
                {
                    string selectedNodeId = this.GetSelectedNodeId();
                    string[] strNodeIdTokens = selectedNodeId.Split(new Char[] { ',' });
                    string lasttoken = strNodeIdTokens[strNodeIdTokens.Length - 1];
                    oResult += oServer.Update();
                    if (oResult.IsSuccess == true)
                    {
                        this.IsClean = true;
                        oResult += this.SetDefaultValues();
                        this.PopulateChildNodes(m_RootID);
                    }
                    oResult += this.Page.AddCommand(new CmdTreeSelectNode(BatchProcessingApplet.m_TreeID, selectedNodeId));
                }
            }
            return oResult;
        }

        /// <summary>
        /// This function Load Subtesk details for the SubTask User Control Container
        /// </summary>
        /// <returns></returns>
        private Result LoadSubTask(String[] tokens, String lasttoken)
        {
            // Prepares the shared components for a subtask. When no saved schedule is loaded, the
            // top-level task at index 3 of the node id is loaded to obtain its schedule, for
            // example 42 in Root,Servers,7,42,55. In Update state, the shared task is then
            // reloaded with the subtask's own key from lasttoken. Both loads take effect only in
            // Update state.
            Result oResult = Result.Success;
            ISchedule oSchedule = (ISchedule)this.CompList.GetByID(BatchProcessingApplet.m_Schedule);

            if ((oSchedule == null) || (oSchedule.ScheduleKey <= NullDefault.IntDefault))
            {
                oResult += this.LoadTask(tokens[m_Task_Level]);
            }

          
            if ((string)GetStateValue("CurrentState") == BatchProcessingApplet.m_UpdateState)
            {
                // subtask is always new -> don't need the parentkey and other foreign keys.
                ITask oTask = (ITask)this.CompList.GetByID(BatchProcessingApplet.m_Task);
                if ((oTask != null))
                {
                    oTask.Clear();
                    oTask.TaskName = String.Empty;
                    oTask.TaskKey = System.Convert.ToInt32(lasttoken);
                    oResult += oTask.LoadByKey();
                }
            }

            return oResult;
        }

        /// <summary>
        /// This function Load Task details for the Task User Control Container
        /// </summary>
        /// <returns></returns>
        private Result LoadTask(String lasttoken)
        {
            // In Update state, reloads the shared task by key and copies the task's schedules into
            // the shared schedule component, each copy writing into the same component. The
            // schedule collection is loaded only when the task was found. In any other state
            // nothing happens.
            Result oResult = Result.Success;

            if ((string)GetStateValue("CurrentState") == BatchProcessingApplet.m_UpdateState)
            {
                IScheduleCollection oSchedules = (IScheduleCollection)this.NewComponent(m_Moniker_ScheduleCollection, CurrentUser);
                ISchedule oScheduleTemp = (ISchedule)this.CompList.GetByID(BatchProcessingApplet.m_Schedule);
                ITask oTask = (ITask)this.CompList.GetByID(BatchProcessingApplet.m_Task);
                if ((oTask != null) && (oSchedules != null) && (oScheduleTemp != null))
                {
                    oTask.Clear();
                    oTask.TaskName = String.Empty;
                    oScheduleTemp.Clear();
                    oTask.TaskKey = System.Convert.ToInt32(lasttoken);
                    oResult += oTask.LoadByKey();
                    if (oResult.IsSuccess == true && (oResult.IsNoDataFound == false))
                    {
                        oSchedules.Task = System.Convert.ToInt32(lasttoken);
                        oResult += oSchedules.Load();
                    }

                    if ((oResult.IsSuccess == true) && (oSchedules.Count != 0))
                    {
                        foreach (ISchedule oSchedule in oSchedules)
                        {
                            // Copy schedule (and associated objects)
                            oResult += oScheduleTemp.CopyFrom(oSchedule, true, false, false, false);
                        }
                    }
                }
            }

            return oResult;
        }

        /// <summary>
        /// This function saves the time schedule control
        /// </summary>
        /// <returns>
        /// The result object indicating the success of the operation
        /// </returns>
        private Result SaveTimeSchedule()
        {
            // Validates the time scheduling child applet through OnValidate and returns its
            // result, or success when no such child exists. Exceptions are shown in an error box
            // and returned as an error result.
            Result oResult = Result.Success;
            try
            {
                VisualDelegate oChild = this.FindChild(@"Welririx.Resources.TimeSchedulingApplet");// Time schedule applet is always old one because this UCC is predefined unlike the task applet
                if (oChild != null)
                {
                    return this.CallChildApplet(oChild, "OnValidate");
                }
            }
            catch (Exception e)
            {

                this.OpenErrorBox(e);
                oResult = new Result(-1, ResultSeverity.Error, e);

            }
            return oResult;
        }

        /// <summary>
        /// This function gets Timeschedule key...
        /// </summary>
        /// <returns>The new timeschedule's key</returns>
        private int GetTimeScheduleKey()
        {
            // If the child applet doesn't contain the Primary key property, this will throw an exception.
            int iKey = 0;

            Result oResult = Result.Success;
            try
            {
                VisualDelegate oChild = this.FindChild(@"Welririx.Resources.TimeSchedulingApplet");// Time schedule applet is always old one because this UCC is predefined unlike the task applet
                if (oChild != null)
                {
                    // The child's PrimaryKey property is read and cast to int, and a null value
                    // leaves 0. A lookup or cast exception is shown in an error box, and 0 is
                    // returned.
                    object o = this.GetDelegateProperty(oChild, "PrimaryKey");
                    if (o != null)
                    {
                        iKey = (int)o;
                    }
                }
            }
            catch (Exception e)
            {

                this.OpenErrorBox(e);

            }

            return iKey;
        }

        #endregion

        #region LoadCompOnCLick, SaveCompOnCLick

        /// <summary>
        /// This function halts a task
        /// </summary>
        /// <returns>
        /// The result object indicating the success of the operation
        /// </returns>
        public Result OnHalt()
        {
            // Halts the task shown on the task form; other forms show SelectATaskToHalt. The
            // schedule must already be saved, with a key above the integer default, or a SaveTask
            // message appears. The task is reloaded from the selected node before the halt
            // request, and a localized message containing the schedule key is written to the
            // schedule log.
            Result oResult = Result.Success;
            string halt = "";

            if ((string)this.GetStateValue("CurrentUCC") == "Task.ascx")
            {
                ISchedule oSchedule = (ISchedule)CompList.GetByID(BatchProcessingApplet.m_Schedule);

                if (oSchedule.ScheduleKey > NullDefault.IntDefault)
                {
                    ITask oTask;
                    oResult += this.LoadSelectedTask(out oTask);


                    if ((oResult.IsSuccess) && !oResult.IsNoDataFound)
                    {
                        BatchManagerProxy.HaltWelririxBatchTask(oSchedule, oTask);

                        String[] values = new String[] { oSchedule.ScheduleKey.ToString() };
                            
                        String m = String.Empty;
                        ServerApplication.Strings.LoadLocalString(ref m, this, "CompleteHaltKey", values);
                            
                        oSchedule.AddLogEntry(m);
                    }
                }
                else
                {
                    ServerApplication.Strings.LoadLocalString(ref halt, this, "SaveTask");
                    oResult = base.OpenMessageBox(halt);
                }
            }
            else
            {
                ServerApplication.Strings.LoadLocalString(ref halt, this, "SelectATaskToHalt");
                oResult = base.OpenMessageBox(halt);
            }

            return oResult;
        }

        /// <summary>
        /// This function opens applet to check the status of the running schedule
        /// </summary>
        public Result OnShowScheduleStatus()
        {
            // Opens the status applet for the selected task, passing the task key and the server
            // key of its first schedule; the task must have at least one schedule.
            ITask taskToCheck;
            Result result = this.LoadSelectedTask(out taskToCheck);
            if (result.IsSuccess)
            {
                ISchedule currentSchedule = taskToCheck.Schedule[0];
                result += this.CallChildApplet("Welririx.Core.BatchProcessing.BatchManagerStatusApplet", null, 
                    taskToCheck.TaskKey, currentSchedule.Server.ServerKey);
            }
            return result;
        }

        public Result OnCheckBatchManagerStatus()
        {
            // Opens the status applet with no task or server arguments.
            return this.CallChildApplet("Welririx.Core.BatchProcessing.BatchManagerStatusApplet", null, null);
        }

        #region LoadTask
        private Result LoadSelectedTask(out ITask task)
        {
            // Creates a fresh task component, sets its key from the last token of the selected
            // node and loads it. A non-numeric token such as Servers makes Int32.Parse throw.
            TreeSelectionState oState = this.GetControlValue(BatchProcessingApplet.m_TreeID) as TreeSelectionState;
            string selectedID = this.GetSelectedNodeId();
            string[] strNodeIdTokens = selectedID.Split(new Char[] { ',' });
            string lasttoken = strNodeIdTokens[strNodeIdTokens.Length - 1];
            task = (ServerApplication.NewComponent(m_Moniker_Task, CurrentUser) as ITask);
            task.TaskKey = Int32.Parse(lasttoken);
            return task.LoadByKey();
        }
        #endregion
        #region Reset To Idle

        public Result OnResetToIdle()
        {
            // Resets a task to Idle only when it has exactly one schedule and the batch manager
            // reports no running status for it, that is, a null status. The tree is then rebuilt
            // from the root. A running task returns a warning; any other schedule count returns an
            // error.
            Result oResult = Result.Success;

            ITask oTask;
            oResult += this.LoadSelectedTask(out oTask);

            if ((oResult.IsSuccess) && (!oResult.IsNoDataFound))
            {
                if (oTask.Schedule.Count == 1)
                {
                    ISchedule oSchedule = oTask.Schedule[0];
                    var status = 
                        BatchManagerProxy.GetRunningScheduleStatus(oSchedule, oTask);
                    if (!status.HasValue)
                    {
                        oSchedule.TaskStatus = BatchTaskStatus.Idle;

                        oResult = oSchedule.Update();

                        if (oResult.IsSuccess == true)
                        {
                            this.PopulateChildNodes(BatchProcessingApplet.m_RootID);
                        }
                    }
                    else
                    {
                        string message = "Cannot reset task to idle since the task is being processed.";
                        ServerApplication.Strings.LoadLocalString(ref message, "CantResetTask");
                        oResult = new Result(0, ResultSeverity.Warning, message);
                    }
                }
                else
                {
                    string message = "Unexpected number of tasks.";
                    ServerApplication.Strings.LoadLocalString(ref message, "UnexpectedNumOfSchedules");
                    oResult = new Result(0, ResultSeverity.Error, message);
                }
            }

            return oResult;

        }
        
        #endregion

        public Result OnRefresh()
        {
            // Rebuilds the components and the server list, then shows the empty form and records
            // it in CurrentUCC, so Save does nothing until another form is opened.
            Result oResult = Result.Success;
            oResult += this.SetDefaultValues();
            this.PopulateChildNodes(BatchProcessingApplet.m_RootID);

            CmdSwapView oCommand;
            oResult += this.SwapView("UserControlContainer", PagePath + @"/EmptyForm.ascx", out oCommand);
            this.SaveStateValue("CurrentUCC", "EmptyForm.ascx");
            
            return oResult;
        }

        public Result OnDeleteAllExpiredTasks_Confirmed(params object[] args)
        {
            // Runs only when the upper-cased answer is YES. Loads every schedule whose time
            // schedule expire date is before today and deletes each of its task logs. When all
            // those deletes succeeded, the schedule is set to Disabled and updated.
            Result oResult = Result.Success;
            if (args[0].ToString().ToUpper() != "YES")
            {
                return oResult;
            }

            DBOperativeCollection oWhere = null;
            
            // Get Tasklog where time is expired
            IScheduleCollection oSchedules = (IScheduleCollection)
                ServerApplication.NewComponent(m_Moniker_ScheduleCollection, CurrentUser);

            oWhere = new DBOperativeCollection();

            // Only schedules whose time schedule expire date is strictly earlier than today are
            // processed.
            oWhere.Add(new IDOperativeByCommonID("Core.BatchProcessing", "Schedule.TimeSchedule.ExpireDate", ComparisonOperator.LessThan, ServerApplication.GetDateToday()));
            oResult = oSchedules.Load(oWhere);

            if (oResult.IsSuccess == true)
            {
                   
                foreach (ISchedule oSchedule in oSchedules)
                {
                    //delete all taslogs associated with this schedule
                    int iScheduleKey = oSchedule.ScheduleKey;

                    oWhere = new DBOperativeCollection();
                    oWhere.Add(new IDOperativeByCommonID("Core.BatchProcessing",
                        "TaskLog.Schedule.ScheduleKey", ComparisonOperator.Equal, iScheduleKey));

                    ITaskLogCollection oTaskLogs = (ITaskLogCollection)
                        ServerApplication.NewComponent(m_Moniker_TaskLogCollection, CurrentUser);

                    oResult = oTaskLogs.Load(oWhere);

                    if (oResult.IsSuccess == true)
                    {
                        // Each task log is deleted in its own DeleteTaskLog transaction, so a
                        // failure rolls back only that one delete. Failures still accumulate in
                        // the result and keep the schedule from being disabled.
                        foreach (ITaskLog oTaskLog in oTaskLogs)
                        {
                            //delete taslog
                            oResult += oTaskLog.BeginTransaction("DeleteTaskLog");

                            oResult += oTaskLog.Delete();

                            if (oResult.IsSuccess == true)
                            {
                                oTaskLog.CommitTransaction("DeleteTaskLog");
                            }
                            else
                            {
                                oTaskLog.RollBackTransaction("DeleteTaskLog");
                            }
                        }


                        //After deleting all taslogs, change schedule status
                        if (oResult.IsSuccess == true)
                        {
                            oSchedule.ScheduleStatus = BatchScheduleStatus.Disabled;

                            oResult += oSchedule.Update();
                        }

                    }
                }
            }    
             
            return oResult;
        }

        public Result OnDeleteAllExpiredTasks()
        {
            // The fallback English text is passed through LoadLocalString under
            // DeletingExpiredLogsConfirmation. The work happens in
            // OnDeleteAllExpiredTasks_Confirmed, so this method returns success regardless of the
            // answer.
            String sMessage = "By deleting all expired tasks, you are permanently deleting the batch manager " +
                "log.  Do you wish to continue?";
            Welririx.Core.ServerApplication.Strings.LoadLocalString(ref sMessage, "DeletingExpiredLogsConfirmation");

            OpenMessageBox(sMessage, CmdShowMessageBox.MessageBoxType.YESNO,
                new EventDelegate(OnDeleteAllExpiredTasks_Confirmed),
                new CmdShowMessageBox.MessageBoxButton[] { CmdShowMessageBox.MessageBoxButton.NO });


            return Result.Success;
        }

        /// <summary>
        /// This function handles Run cick event to Run the Task.
        /// </summary>
        /// <returns> 
        ///  Result object
        /// </returns>
        public Result OnRun()
        {
            // Runs the loaded task from the task or subtask form. A saved schedule with a key
            // above the integer default is required, otherwise SaveTask is shown. A page-level
            // QueuedTask message confirms the request.
            Result oResult = Result.Success;
            string run = "";
            if ((((string)this.GetStateValue("CurrentUCC") == "Task.ascx")) 
                || (((string)this.GetStateValue("CurrentUCC") == "SubTask.ascx")) )
            {
                ISchedule oSchedule = (ISchedule)CompList.GetByID(BatchProcessingApplet.m_Schedule);
                ITask oTask = CompList.GetById<ITask>(BatchProcessingApplet.m_Task);

                if (oSchedule.ScheduleKey > NullDefault.IntDefault)
                {
                    this.EnqueueWelririxBatchTask(oSchedule, oTask);

                    String messageHeader = null;
                    ServerApplication.Strings.LoadLocalString(ref run, this, "QueuedTask");
                    ServerApplication.Strings.LoadLocalString(ref messageHeader, this, "QueuedTaskHeader");
                    this.Page.AddCommand(new CmdSetPageLevelMsg(messageHeader, run, true));
                }
                else
                {
                    ServerApplication.Strings.LoadLocalString(ref run, this, "SaveTask");
                    oResult = this.OpenMessageBox(run);
                }
            }
            else
            {
                ServerApplication.Strings.LoadLocalString(ref run, this, "SelectATask");
                oResult = this.OpenMessageBox(run);
            }
            return oResult;
        }

        private Result EnqueueWelririxBatchTask(ISchedule schedule, ITask task)
        {
            // In dev debug mode the task runs in this process and a completion message box is
            // shown. Otherwise the task is handed to the batch manager queue, with the task when
            // one is given and with the schedule alone when not.
            Result result;
            if (IsDevDebugMode())
            {
                // A null task falls back to the schedule's task before the in-process call is
                // chosen.
                task = task ?? schedule.Task;

                if (task != null)
                {
                    // New tasks obviously will not have a task key in the ExecuteParams parameters.
                    // So, we execute the task using the schedule and task. 
                    BatchManagerProxy.ExecuteBatchTaskInProcess(schedule, task);
                }
                else
                {
                    // Presumably, this is a saved task, since it should have a task key in the ExecuteParams
                    // parameters. So, we just need the schedule to pass to the BatchManagerProxy.
                    BatchManagerProxy.ExecuteBatchTaskInProcess(schedule);
                }

                result = OpenMessageBox(task.TaskName + " Task Completed");
            }
            else
            {
                if (task != null)
                {
                    BatchManagerProxy.EnqueueWelririxBatchTask(schedule, task);
                }
                else
                {
                    BatchManagerProxy.EnqueueWelririxBatchTask(schedule);
                }
                result = Result.Success;
            }
            return result;
        }

        private Boolean IsDevDebugMode()
        {
            // Returns true only when the Welririx8 configuration is in DevDebug runtime mode and
            // the BATCHMANAGER configuration has DebugMode on; a missing configuration gives
            // false.
            Boolean devDebugMode = false;

            Welririx8Config welririx8Config =
                ServerApplication.ConfigContext.GetConfig("Welririx8") as Welririx8Config;
            if (welririx8Config != null)
            {
                if (welririx8Config.RuntimeMode == Welririx8Config.RuntimeModes.DevDebug)
                {
                    BatchManagerConfig bmConfig =
                        ServerApplication.ConfigContext.GetConfig("BATCHMANAGER") as BatchManagerConfig;
                    if (bmConfig != null)
                    {
                        if (bmConfig.Config.ServerSettings.DebugMode)
                        {
                            devDebugMode = true;
                        }
                    }
                }
            }
            return devDebugMode;
        }

        /// <summary>
        /// This Function checks of it is duplicate server
        /// </summary>
        private Boolean IsServerDuplicate(IServer oServer)
        {
            // Reports whether a non-deleted server in a freshly loaded list has the same name. A
            // saved server matches only servers with a different key, while an unsaved one (key 0)
            // matches any server of that name.
            Result oResult = Result.Success;
            IServerCollection oServers = (IServerCollection)NewComponent(m_Moniker_ServerCollection, CurrentUser);
            Boolean IsDuplicate = false;
            if (oServers != null)
            {
                oResult = oServers.Load();
                if (oResult.IsSuccess == true)
                {
                    foreach (IServer serv in oServers)
                    {
                        if ((oServer.Name == serv.Name) && (serv.State != "delete"))
                        {
                            if ((oServer.ServerKey != serv.ServerKey) || (oServer.ServerKey == 0))
                            {
                                IsDuplicate = true;
                                break;
                            }
                        }
                        IsDuplicate = false;

                    }

                }
            }
            return IsDuplicate;
        }

        // Gets the Port and Path and Name for a Server based on the primary key....
        private void ServerPortPath(int ServerKey, out string Name, out string Path, out string Port)
        {
            // Looks up a server in the loaded server list by key and returns its name, path and
            // port. All three stay empty when the list or the key is missing.
            IServerCollection oServers = (IServerCollection)CompList.GetByID(m_ServerCollection);
            Name = "";
            Path = "";
            Port = "";
            if (oServers != null)
            {
                foreach (IServer server in oServers)
                {
                    if (server.ServerKey == ServerKey)
                    {
                        Name = server.Name;
                        Path = server.Path;
                        Port = server.Port;
                        break;
                    }
                }
            }
        }

        private int GetServerKey(string ServerName)
        {
            // Returns the key of the first non-deleted server in the loaded list with the given
            // name, or 0 when none matches.
            IServerCollection oServers = (IServerCollection)CompList.GetByID(m_ServerCollection);
            if (oServers != null)
            {
                foreach (IServer server in oServers)
                {
                    if ((server.Name == ServerName) && (server.State != "delete"))
                    {
                        return server.ServerKey;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// This function close the view correctly.
        /// </summary>
        public void Close()
        {
            // Closes the view through the base class.
            base.CloseView();
        }

        #endregion

        #region Child Visual Functions
        #region Helper Functions

        private string GetSelectedNodeId()
        {
            // Returns the tree state's ActionNodeId, or an empty string when no tree state was
            // posted; callers split the result on commas.
            string selectedNodeId = "";
            TreeSelectionState oState = this.GetControlValue(BatchProcessingApplet.m_TreeID) as TreeSelectionState;
            if (oState != null)
            {
                selectedNodeId = oState.ActionNodeId;
            }

            return selectedNodeId;
        }

        private Result ShowEmptyForm()
        {
            // Shows the empty form and records EmptyForm.ascx as CurrentUCC, so OnSaveInfo saves
            // nothing while it is displayed.
            CmdSwapView oCommand;
            Result rslt = this.SwapView("UserControlContainer", PagePath + @"/EmptyForm.ascx", out oCommand);
            this.SaveStateValue("CurrentUCC", "EmptyForm.ascx");
            return rslt;
        }

        private Result ShowServerInfo()
        {
            // Loads the server keyed by the selected node's last token and shows it in the
            // AddServers view in Update state. The default checkbox is disabled when this server
            // is the default. The checkbox is dereferenced without a null check, so the view must
            // contain it.
            IServer oServer = (IServer)this.CompList.GetByID(BatchProcessingApplet.m_Server);

            oServer.ServerKey = int.Parse(this.GetParentKey());
            Result rslt = oServer.LoadByKey();
            CmdSwapView oCommand;

            rslt += this.SwapView("UserControlContainer", PagePath + @"/AddServers.ascx", out oCommand);
            this.SaveStateValue("CurrentUCC", "AddServers.ascx");
            this.SaveStateValue("CurrentState", BatchProcessingApplet.m_UpdateState);

            if (oServer.IsDefault == true)
            {
                CheckBox cb = this.FindControl("cbDefaultServer") as CheckBox;
                cb.Enabled = false;
            }
            return rslt;
        }

        private void ShowTimeSchedule(TimeScheduleType timeScheduleType, string sMonikerClass, string sTaskType)
        {
            // Picks the time schedule view for a loaded task. A Once schedule gets the single-run
            // view and the drop-down text Once. Every other type gets the recurring view, with or
            // without task repeat, and the text Recurring.
            bool repeating = true;
            if (timeScheduleType == TimeScheduleType.Once)
            {
                this.SwapView((string)GetStateValue("UCCTimeSchedulePrefix") + "uccTimeSchedule", PagePath + @"/ScheduleOnce.ascx");
                repeating = false;
            }
            else if (TaskHelper.GetTaskRepeat(sMonikerClass, sTaskType))
            {
                this.SwapView((string)GetStateValue("UCCTimeSchedulePrefix") + "uccTimeSchedule", PagePath + @"/TimeScheduleWithTaskRepeat.ascx");
            }
            else
            {
                this.SwapView((string)GetStateValue("UCCTimeSchedulePrefix") + "uccTimeSchedule", PagePath + @"/TimeScheduleWithoutTaskRepeat.ascx");
            }

            DropDownBox ddFrequency = this.FindControl("ddFrequency") as DropDownBox;

            if (repeating)
            {
                if (ddFrequency != null)
                {
                    ddFrequency.SelectedText = "Recurring";
                }
            }
            else
            {
                if (ddFrequency != null)
                {
                    ddFrequency.SelectedText = "Once";
                }
            }
        }

        /// <summary>
        /// Set Available Task Name on the Task EditBox from ModuleName....  This function will also
        /// set the flag for use calendar - i.e. CRUnused enables and CRActive disables the flag..  
        /// This is ignored for the SubBatchTask
        /// </summary>
        /// <param name="oTask"></param>
        private Result SetTaskOnEditbox(ITask oTask)
        {
            // Fills the available tasks edit box from the task's moniker and type, and stores the
            // task page prefix taken from the edit box's ClientID. It hides the use calendar
            // checkbox when the named task's configuration has calendar type None. Nothing happens
            // when the edit box is not found.
            string sMonikerClass = oTask.Moniker;
            string sTaskType = oTask.TaskType;

            Result rslt = Result.Success;

            EditBox ebAvlTaskName = (EditBox)this.FindControl("ebAvailableTasks");
            if (ebAvlTaskName != null)
            {
                int index = ebAvlTaskName.ClientID.IndexOf("ebAvailableTasks");
                if (index > 0)
                {
                    string pageDecoratorID = ebAvlTaskName.ClientID.Substring(0, index);
                    this.SaveStateValue("TaskPageDecoratorID", pageDecoratorID);
                }

                string sName = "";

                rslt += TaskHelper.GetAvlTaskName(sMonikerClass, sTaskType, out sName);
                ebAvlTaskName.Text = sName;

                TaskConfigElement cfg = null;
                bool b = TaskHelper.GetTaskWithName(sName, out cfg, CurrentUser);
                if (b && cfg.UseCalendarType == BatchProcessingConfig.UseCalendarType.None)
                {
                    rslt += this.Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName("chkUseCalendar"), "visible", false));
                }
            }
            return rslt;
        }

        /// <summary>
        /// Get Parent Key from the Tree
        /// </summary>
        private String GetParentKey()
        {
            // Returns the last token of the selected node id: 7 for Root,Servers,7 and 42 for
            // Root,Servers,7,42. An empty id gives an empty string.
            string selectedNodeId = this.GetSelectedNodeId();
            string[] strNodeIdTokens = selectedNodeId.Split(new Char[] { ',' });
            return strNodeIdTokens[strNodeIdTokens.Length - 1];
        }
        
        #endregion
        #endregion
    }

}
