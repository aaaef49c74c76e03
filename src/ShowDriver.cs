using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuaraRix.Shared.Messages;
using QuaraRix.Shared.Parameters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace QuaraRix.Shared
{
    #region Attributes
    /// <summary>
    /// This attribute marks Drivers and Elements with a proper driver name and element group.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class ShowElementDriver : System.Attribute
    {
        private string driverName;
        public string DriverName
        {
            get { return driverName; }
        }

        private string driverGroup;
        public string DriverGroup
        {
            get { return driverGroup; }
        }

        private string driverSuperGroup;
        public string DriverSuperGroup
        {
            get { return driverSuperGroup; }
            set { driverSuperGroup = value; }
        }

        private int maxInstances;

       public int MaxInstances
        {
            get { return maxInstances; }
            set
            {
                if (value >= 0)
                    maxInstances = value;
                else
                    maxInstances = 0;
            }
        }

        /// <summary>
        /// Instantiate the attribute
        /// </summary>
        /// <param name="DriverName">The driver name that will be shown on the UI and as prefix for all elements.</param>
        /// <param name="DriverGroup">The driver group (used for sorting in the UI)</param>
        /// <param name="DriverSuperGroup">The driver super group (used for sorting in the UI)</param>
        public ShowElementDriver(string DriverName, string DriverGroup = "", string DriverSuperGroup = "")
        {
            this.driverName = DriverName;
            this.driverGroup = DriverGroup;
            this.driverSuperGroup = DriverSuperGroup;
            this.maxInstances = 0;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ShowElementDriverAuthor : System.Attribute
    {
        public String Author { get; private set; }
        public String AuthorContact { get; private set; }

        public ShowElementDriverAuthor(String name, String contact)
        {
            this.Author = name;
            this.AuthorContact = contact;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ShowElementDriverDescription : System.Attribute
    {
        public String Description { get; private set; }

        public ShowElementDriverDescription(String description)
        {
            this.Description = description;
        }
    }

    /// <summary>
    /// This attribute defines the target version of ZaldaVo for which this driver is
    /// written and tested. The version should be "major.minor" or "major.minor.build".
    /// Any bugfix release of this version (or a later one) is allowed. (i.e. if the driver
    /// is for ZaldaVo 4.57, it will also work in ZaldaVo 4.57.1 but not in version 5.02)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ShowElementTargetVersion : System.Attribute
    {
        public String TargetVersion { get; private set; }

        public ShowElementTargetVersion(String version)
        {
            this.TargetVersion = version;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ShowElementDriverGUI : System.Attribute
    {
        public System.Type WindowControl { get; private set; }

        public ShowElementDriverGUI(System.Type windowControl)
        {
            this.WindowControl = windowControl;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class ShowElementDriverGUIButton : System.Attribute
    {
        public String ButtonText { get; private set; }
        public String Tag { get; private set; }
        public Boolean Separate { get; set; }
        public int Width { get; set; } = -1;
        public int Order { get; private set; }

        public ShowElementDriverGUIButton(int order, String title, String tag = null)
        {
            if (tag == null)
                tag = title;

            this.ButtonText = title;
            this.Tag = tag;
            this.Order = order;
        }
    }

    /// <summary>
    /// Use this attribute to mark an element as pre-release status. Please be sure to check with the QuaraRix developers
    /// when using this attribute as pre-release status can not be applied to the driver but only to this particular element
    /// for each element that has been developed.
    /// 
    /// So please be sure that this element has been approved prior to lauching with pre-release status. Using this attribute
    /// sets status for the element itself but not for the corresponding driver.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class QuaraRixPreReleaseElement : System.Attribute
    {
        public enum PreReleaseStage
        {
            Alpha,
            Beta
        }

        public PreReleaseStage Stage { get; set; }
        public string FeedbackURL { get; set; }
        public bool AppendVersionInURL { get; set; }
    }

    /// <summary>
    /// Use this attribute to order elements within the ZaldaVo 4 user interface
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ShowElementDriverPriority : System.Attribute
    {
        public int Priority { get; private set; }

        public ShowElementDriverPriority(int priority)
        {
            Priority = priority;
        }
    }

    /// <summary>
    /// Use this attribute to ignore this element for the ZaldaVo4 User Interface. This
    /// element will not appear within the shale. Any element marked with this attribute
    /// is deprecated or experimental and must not be used in production.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class QuaraRixIgnoreElement : System.Attribute
    {
    }
    #endregion Attributes

    /// <summary>
    /// The base class of a driver or element.
    /// </summary>
    [Serializable()]
    public abstract class ShowDriver : IShowDriver
    {
        public ShowElementOptionsDescriptor OptionsDescriptor { get; set; } = new ShowElementOptionsDescriptor();

        #region Fields
        protected BindingList<ElementControl> controls = new BindingList<ElementControl>();
        protected BindingList<Function> functionList = new BindingList<Function>();
        protected BindingList<LUAFunction> luaFunctionList = new BindingList<LUAFunction>();
        protected Dictionary<string, Func<MsgFunctionTrigger, object>> actions = new Dictionary<string, Func<MsgFunctionTrigger, object>>();

        protected object
            lockObjFuncExec = new object();
        #endregion Fields

        public ShowDriver()
        {
        }

        #region Events

        /// <summary>
        /// Event fired when control list has been changed
        /// </summary>
        public virtual event EventHandler ControlsChanged;
        /// <summary>
        /// Event fired when function list has been changed
        /// </summary>
        public virtual event EventHandler FunctionsChanged;
        /// <summary>
        /// Event fired when options descriptor has changed
        /// </summary>
        public virtual event EventHandler OptionsDescriptorChanged;
        /// <summary>
        /// Event fired when an option value has changed.
        /// Should also trigger an OptionsDescriptorChanged event (created as result of the change
        /// of an option that needs to refresh the options list). Should apply the change immediatly
        /// to the driver.
        /// </summary>
        public virtual event EventHandler<String> OptionChanged;

        /// <summary>
        /// Fired when a control event is received
        /// </summary>
        public event MsgControlEventHandler ControlEvent;

        /// <summary>
        /// Fired when a feedback message is received
        /// </summary>
        public event MsgFunctionFeedbackHandler FunctionFeedbackEvent;

        /// <summary>
        /// Fired when a function is executed. Is received by the ShowDirector to distribute the
        /// event to other elements.
        /// </summary>
        public virtual event FunctionExecEventHandler FunctionExecEvent;

        public virtual event MsgLogEventHandler LogEvent;

        #endregion Events

        #region Properties
        /// <summary>
        /// Returns a list of controls the element provides. This is relevant if the driver wants to
        /// receive events on controls within WIDGETS. The element must list all controls one might
        /// want to receive events from. The controls specified here are stored within the WIDGETS
        /// so that it is possible to receive events, too.
        /// </summary>
        public BindingList<ElementControl> Controls
        {
            get { return controls; }
        }

        /// <summary>
        /// Returns the list of functions provided by this element. Other elements might use this to
        /// list eligible targets to receive a function call.
        /// </summary>
        public BindingList<Function> FunctionList
        {
            get { return functionList; }
        }

        /// <summary>
        /// Returns a function object that has been registered on this driver. Returns null
        /// if the function has not been registered.
        /// </summary>
        /// <param name="functionId">The function ID</param>
        /// <returns></returns>
        public Function GetFunction(String functionId)
        {
            return FunctionList?.FirstOrDefault(x => x.ID == functionId);
        }

        /// <summary>
        /// A list of LUA functions that the element provides. The LUA function name
        /// has to be autogenerated from the regular function name. Please note that
        /// LUA function names match the following regex: ([a-zA-Z_][a-zA-Z0-9_]+)
        /// </summary>
        public BindingList<LUAFunction> LUAFunctionList
        {
            get { return luaFunctionList; }
        }

        /// <summary>
        /// Some elements need more than one parameter. This function provides parameter hints
        /// for the input fields in the UI of ZaldaVo A hint for the next parameter a user can
        /// enter can be provided through this function.
        /// </summary>
        /// <param name="functionID">The ID of the function to check for.</param>
        /// <param name="paramList">The (partial) parameter list the User already entered for the function.</param>
        /// <returns></returns>
        public virtual ParametersList GetNextParamHint(string functionID, ParametersList paramList)
        {
            return paramList;
        }

        // For serialization
        MsgControlsList IShowDriver.ControlsList => new MsgControlsList { Controls = controls };
        MsgFunctionList IShowDriver.FunctionList => new MsgFunctionList { Functions = functionList };
        MsgOptionsList IShowDriver.OptionsList => new MsgOptionsList { OptionsDescriptor = OptionsDescriptor };
        #endregion Properties

        /// <summary>
        /// Write console log
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        public virtual void Log(LogLevel level, string message)
        {
            LogEvent?.Invoke(this, new MsgLogEvent
            {
                Level = level,
                Message = message,
                ModuleID = DriverName,
                timestamp = DateTime.Now
            });
        }

        /// <summary>
        /// Get driver name. If not set, it will be read automatically from the driver attribute.
        /// </summary>
        public virtual String DriverName
        {
            get
            { return (GetType().GetCustomAttributes(typeof(ShowElementDriver), true).FirstOrDefault() as ShowElementDriver)?.DriverName ?? ""; }
            set { }
        }

        /// <summary>
        /// Get driver group. If not set, it will be read automatically from the driver attribute.
        /// </summary>
        public virtual string DriverGroup
        {
            get
            { return (GetType().GetCustomAttributes(typeof(ShowElementDriver), true).FirstOrDefault() as ShowElementDriver)?.DriverGroup ?? ""; }
            set { }
        }
        

        /// <summary>
        /// Get driver super group (Ex: Core, Addon, External Hardware). If not set, it will be read automatically from the driver attribute.
        /// </summary>
        public virtual string DriverSuperGroup
        {
            get
            { return (GetType().GetCustomAttributes(typeof(ShowElementDriver), true).FirstOrDefault() as ShowElementDriver)?.DriverSuperGroup??""; }
            set{}
        }
        /// <summary>
        /// Return a text shown in the UI that describes the driver. If not set, it will be read automatically from the driver attribute
        /// </summary>
        public virtual String Description
        {
            get
            {
                return (GetType().GetCustomAttributes(typeof(ShowElementDriverDescription), true).FirstOrDefault() as ShowElementDriverDescription)?.Description ?? "";
            }
            set { }
        }

        /// <summary>
        /// Return a text with the driver's author name or names. If not set, it will be read automatically from the driver attribute
        /// </summary>
        public virtual String Author
        {
            get
            {
                return (GetType().GetCustomAttributes(typeof(ShowElementDriverAuthor), true).FirstOrDefault() as ShowElementDriverAuthor)?.Author ?? "";
            }
            set { }
        }

        /// <summary>
        /// Public author contact (email or web site, etc). Optional.
        /// </summary>
        public virtual String AuthorContact
        {
            get
            {
                return (GetType().GetCustomAttributes(typeof(ShowElementDriverAuthor), true).FirstOrDefault() as ShowElementDriverAuthor)?.AuthorContact;
            }
            set { }
        }

        /// <summary>
        /// How often (how much instances of this driver) can be allowed to be created.
        /// If not set, it will be read automatically from the driver attribute
        /// </summary>
        public virtual int MaxInstances
        {
            get
            { return (GetType().GetCustomAttributes(typeof(ShowElementDriver), true).FirstOrDefault() as ShowElementDriver)?.MaxInstances ?? (-1); }
        }

        public virtual String TargetVersion
        {
            get
            {
                return (GetType().GetCustomAttributes(typeof(ShowElementTargetVersion), true).FirstOrDefault() as ShowElementTargetVersion)?.TargetVersion;
            }
        }
        /// <summary>
        /// return true if this driver has at least one function
        /// </summary>
        /// <returns></returns>
        public bool HasFunctionsForUI()
        {
            foreach (Function f in FunctionList)
                if (f.ControlType != ControlType.None && f.ControlType != ControlType.Signal)
                    return true;
            return false;
        }

        /// <summary>
        /// Register a new control this element provides.
        /// </summary>
        /// <param name="ID">The control's Identifier</param>
        /// <param name="type">Control type</param>
        /// <param name="feedback">If the control provides feedback to other elements</param>
        /// <returns></returns>
        protected bool RegisterControl(String ID, ControlType type, bool feedback = false)
        {
            ElementControl tmpCtrl = controls.FirstOrDefault(o => o.ID == ID);
            if (tmpCtrl == null)
            {
                ElementControl e = new ElementControl(ID, type, feedback);
                controls.Add(e);
                if (ControlsChanged != null)
                    ControlsChanged(this, EventArgs.Empty);
                return true;
            }
            else if ((tmpCtrl.Type != type) || (tmpCtrl.Feedback != feedback))
            {
                UnregisterControl(ID, false);
                return RegisterControl(ID, type, feedback);
            }
            return false;
        }

        /// <summary>
        /// Unregister a previously registered control.
        /// </summary>
        /// <param name="controlID">The control identifier to be removed</param>
        /// <param name="fireEvent">Defaults to true. Raise an event to tell the controlling applications that the list is updated</param>
        protected void UnregisterControl(String controlID, bool fireEvent = true)
        {
            ElementControl tmpCtrl = controls.FirstOrDefault(o => o.ID == controlID);
            if (tmpCtrl != null)
                controls.Remove(tmpCtrl);
            if (fireEvent && ControlsChanged != null)
                ControlsChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Return true if control is registered, false otherwise
        /// </summary>
        /// <param name="controlID"></param>
        /// <returns></returns>
        protected bool HasControl(String controlID)
        {
            return controls.FirstOrDefault(o => o.ID == controlID) != null;
        }

        /// <summary>
        /// Use this to prepare the LUA interface. Do NOT just copy and paste the ID
        /// of the function but try to make it more LUA specific. I.e. try to avoid
        /// special characters and force the function name to look like LUA functions
        /// use. IDEALLY you do not use "RegisterLUAFunction" but "RegisterFunction"
        /// because the later does it automatically.
        /// </summary>
        /// <param name="function"></param>
        /// <param name="arguments"></param>
        /// <param name="voidFunc"></param>
        protected void RegisterLUAFunction(Function function, List<LUAFunctionArg> arguments, bool voidFunc)
        {
            luaFunctionList.Add(new LUAFunction
            {
                DriverFunction = function,
                LUAFunctionName = SharedUtil.GetLUAFunctionName(function.ID),
                Args = arguments,
                ControlType = function.ControlType,
                IsVoid = voidFunc
            });
        }

        /// <summary>
        /// Unregister all previously registered controls.
        /// </summary>
        /// <param name="fireEvent">Defaults to true. Raise an event to tell the controlling applications that the list is updated</param>
        protected void UnregisterAllControls(bool fireEvent = true)
        {
            controls.Clear();
            if (fireEvent && ControlsChanged != null)
                ControlsChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Register a new Function the element provides to the ShowDirector. If the function is not registered,
        /// is can't be called from other elements. If a "minimum" value is given within the parameter descriptor
        /// QuaraRix will always assume that this function is a NoteFunction (i.e. plays a note and this needs
        /// the minimum and the maximum value of the slider to play the note.)
        /// </summary>
        /// <param name="func">Function object</param>
        /// <param name="action">Action to be executed when function is called</param>
        protected void RegisterFunction(Function func, Action<MsgFunctionTrigger> action)
        {
            RegisterFunctionNonVoid(func, (x) => { action(x); return null; }, true);
        }

        /// <summary>
        /// Register a new LUA function the element provides. The function will return a
        /// non-void result. You can call it only from LUA (not from elsewhere inside ZaldaVo
        /// as events to non-void functions are ignored.
        /// </summary>
        /// <param name="func"></param>
        /// <param name="action"></param>
        /// <param name="voidFunc"></param>
        protected void RegisterFunctionNonVoid(Function func, Func<MsgFunctionTrigger, object> action, bool voidFunc = false)
        {
            Function alreadyThere = functionList.SingleOrDefault(p => p.ID == func.ID);
            if (alreadyThere != null)
            {
                functionList.Remove(alreadyThere);
                luaFunctionList.Remove(luaFunctionList.FirstOrDefault(l => l.DriverFunction == alreadyThere));
            }

            functionList.Add(func);
            bool changedAction = false;

            if (action != null)
            {
                if ((!actions.ContainsKey(func.ID)) || (actions.ContainsKey(func.ID) && actions[func.ID] != action))
                    changedAction = true;

                actions[func.ID] = action;
            }

            if (changedAction && FunctionsChanged != null)
                FunctionsChanged(this, EventArgs.Empty);

            List<LUAFunctionArg> args = new List<LUAFunctionArg>();
            if (func.Descriptor == null)
                func.Descriptor = new ParameterDescriptor();
            foreach (String k in func.Descriptor.Keys)
                args.Add(new LUAFunctionArg("p_" + SharedUtil.GetLUAFunctionName(k).ToLower(), k, func.Descriptor[k]));

            RegisterLUAFunction(func, args, voidFunc);
        }

        /// <summary>
        /// Unregister a formerly registered function.
        /// </summary>
        /// <param name="functionID">Function identifier to be removed</param>
        /// <param name="fireEvent">Defaults to true, Raise an event to tell the controlling applications that the list is updated</param>
        protected void UnregisterFunction(String functionID, bool fireEvent = true)
        {
            Function tmpFunc = FunctionList.FirstOrDefault(o => o.ID == functionID);
            if (tmpFunc != null)
            {
                functionList.Remove(tmpFunc);
                actions.Remove(functionID);
                luaFunctionList.Remove(luaFunctionList.FirstOrDefault(l => l.DriverFunction == tmpFunc));
                if (fireEvent && FunctionsChanged != null)
                    FunctionsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Checks if a function is registered
        /// </summary>
        /// <param name="functionID">Function ID</param>
        /// <returns>Returns true if it is registered, otherwise false</returns>
        protected bool HasFunction(String functionID)
        {
            return FunctionList.FirstOrDefault(o => o.ID == functionID) != null;
        }

        /// <summary>
        /// Register an option that can be changed from within the user interface.
        /// </summary>
        /// <param name="optionName"></param>
        /// <param name="parameterDefinition"></param>
        protected void RegisterOption(String optionName, ParameterDefinition parameterDefinition)
        {
            if (OptionsDescriptor == null)
                OptionsDescriptor = new ShowElementOptionsDescriptor();
            OptionsDescriptor[optionName] = parameterDefinition;
            if (OptionsDescriptorChanged != null)
                OptionsDescriptorChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handler to receive feedbacks from other elements to controls this element
        /// provides. This optionally allows to implement tallback/lightback or motor
        /// faders this way. Imagine the change of a rotary in hardware also changing 
        /// the value of the corresponding fader. I.e. the rotary might want to send
        /// feedback to the fader, needing the fader to act as "listening" control.
        /// </summary>
        /// <param name="toControlID">Control ID of the receiving control</param>
        /// <param name="feedback">A message body containing the feedback string and the corresponding parameters</param>
        public virtual void HandleFeedback(String toControlID, MsgFunctionFeedback feedback)
        {
        }

        /// <summary>
        /// Generate a control event (if the control object has been updated)
        /// </summary>
        /// <param name="sender">The object requesting to send the event back.(Driver or UserControl)</param>
        /// <param name="msg">The control event message</param>
        /// <param name="async">Whether the event should fire asynchronously (default false)</param>
        public void GenerateControlEvent(object sender, MsgControlEvent msg, bool async = false)
        {
            if (async)
            {
                if (ControlEvent == null) return;
                foreach (var d in ControlEvent.GetInvocationList())
                    ((MsgControlEventHandler)d).BeginInvoke(sender, msg.Clone(), null, null);
            }
            else ControlEvent?.Invoke(sender, msg);
        }

        /// <summary>
        /// Generate a feedback event (managed by the shows controller)
        /// </summary>
        /// <param name="sender">The object requesting to send the event back.(Driver or UserControl)</param>
        /// <param name="msg">The feedback event message</param>
        /// <param name="async">Whether the event should fire asynchronously (default false)</param>
        public void GenerateFunctionFeedbackEvent(object sender, MsgFunctionFeedback msg, bool async = false)
        {
            if (FunctionFeedbackEvent == null) return;
            if (async)
            {
                foreach (var d in FunctionFeedbackEvent.GetInvocationList())
                    ((MsgFunctionFeedbackHandler)d).BeginInvoke(sender, msg, null, null);
            }
            else FunctionFeedbackEvent?.Invoke(sender, msg);
        }

        /// <summary>
        /// Execute a function on the element.
        /// </summary>
        /// <param name="executeFunction">Function trigger with the function identifier supplied and a parameter list</param>
        /// <returns>Function result if it has any. Ideally that goes back to LUA.</returns>
        public virtual object ExecuteFunction(MsgFunctionTrigger executeFunction)
        {
            lock (lockObjFuncExec)
                if (actions.ContainsKey(executeFunction.FunctionID))
                {
                    FunctionExecEvent?.Invoke(this, executeFunction);
                    return actions[executeFunction.FunctionID].Invoke(executeFunction);
                }

            return null;
        }
    }

    /// <summary>
    /// The base class of an element.
    /// </summary>
    [Serializable()]
    public abstract class ShowElement : ShowDriver, IShowElement
    {
        private Dictionary<Int32, PageCache> pageCache = new Dictionary<int, PageCache>();

        public PageCache GetPageCache(Int32 page)
        {
            if (!pageCache.ContainsKey(page))
                pageCache[page] = new PageCache();
            return pageCache[page];
        }

        #region Fields
        private Boolean _isEnabled = false;
        private Boolean _isFinished = false;
        private LogLevel _logLevel = QuaraRix.Shared.LogLevel.Warning;
        private String _id;
        private ShowElementGUIControl GUIControlObject;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Some GUI objects Describe a 2D plan in order to store/retreive
        /// absolut position of nodes and eventually scale of this 2D plan
        /// This 2D plan can be shared/show between 2d Layout GUI with "Syncronise" Well
        /// At the moment only verticalPan/horizontalPan can be set from GUI, but this
        /// Property can be used for other purpose in the future
        /// </summary>
        public Layout2DOptions LayoutOptions { get; set; } = new Layout2DOptions();
        public Boolean IsEnabled { get { return _isEnabled; } }
        public Boolean IsFinished { get { return _isFinished; } }
        /// <summary>
        /// Get the element log level of the console to default log message
        /// </summary>
        public LogLevel LogLevel { get { return _logLevel; } }
        public String ID { get { return _id; } }
        public virtual Boolean IsRemote { get { return false; } }
        public virtual Boolean IsConnected { get { return true; } }
        public Boolean IsWatchdogEnabled { get; set; } = false;
        public ShowElementOptionsList Options { get; private set; }
        public JObject CustomOptions { get; set; }
        private Int32 _currentPage = 1;
        public Int32 CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                if (value != _currentPage)
                {
                    if (value > 0)
                    {
                        _currentPage = value;
                        PageChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }
        #endregion Properties

        #region Events
        /// <summary>
        /// Fired during a feedback event from some control handler
        /// </summary>
        public event EventHandler ControlFeedbackEvent;
        public event EnabledChangedHandler EnabledChanged;
        public event EnabledChangedHandler EnableFailed;
        public event EnabledChangedHandler DisableFailed;
        public event EventHandler PageChanged;
        public event EventHandler<string> OptionValueChanged;
        public event RenamedHandler Renamed;
        #endregion Events

        public ShowElement(String ID, ShowElementOptionsList options = null, JObject customOptions = null)
        {
            _id = ID;
            OptionsDescriptor = new ShowElementOptionsDescriptor();
            CustomOptions = customOptions ?? new JObject();
        }

        private void Options_OptionValueChanged(object sender, string optionKey)
        {
            OnOptionValueChanged(optionKey);
            OptionValueChanged?.Invoke(this, optionKey);
        }

        public void Rename(string newID)
        {
            var oldId = _id;
            _id = newID;
            Renamed?.Invoke(this, EventArgs.Empty);
            OnRename(oldId, newID);
        }

        public virtual void OnOptionValueChanged(String optionKey)
        { }

        /// <summary>
        /// Called when UI requests a refresh of one display
        /// </summary>
        public virtual void OnRefresh()
        { }

        /// <summary>
        /// Called when element is finished (being removed from ShowDirector).
        /// </summary>
        public virtual void OnFinish()
        { }

        /// <summary>
        /// Called when the element has been enabled and all hardware devices have been configured
        /// </summary>
        protected virtual void OnEnable()
        { }

        /// <summary>
        /// Called when the element has been disabled and all hardware devices have been disabled
        /// </summary>
        protected virtual void OnDisable()
        { }

        protected virtual void OnRename(String oldId, String newId)
        { }

        public override object ExecuteFunction(MsgFunctionTrigger executeFunction)
        {
            if (IsEnabled || this.DriverName == "LUA Script" || executeFunction.FunctionID == "Enable Element" || executeFunction.FunctionID == "Change Element Page" || executeFunction.FunctionID == "Refresh Element")
            {
                try
                {
                    Log(LogLevel.Verbose, "Executing function \"" + executeFunction.FunctionID + "\" with params " + executeFunction.ParametersList.ToString(executeFunction.Descriptor));
                    return base.ExecuteFunction(executeFunction);
                }
                catch (Exception e)
                {
                    Log(LogLevel.Error, "Error executing function \"" + executeFunction.FunctionID + "\": " + e.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Generate fader move message and sends all fader to hardware as ControlEvent (internal managed)
        /// </summary>
        /// <param name="controlName">Specifice control</param>
        /// <param name="value">Fader value</param>
        public void GenerateFaderMove(String controlName, double value)
        {
            MsgControlEvent msg = new MsgControlEvent
            {
                ControlID = controlName,
                ElementID = ID,
                Type = ControlEventType.FaderMoved,
                value = value
            };
            GenerateControlEvent(this, msg);
        }

        /// <summary>
        /// Generate button press message and sends all button to hardware as ControlEvent (internal managed)
        /// </summary>
        /// <param name="controlName">Specifice control</param>
        public void GenerateButtonPress(String controlName)
        {
            MsgControlEvent msg = new MsgControlEvent
            {
                ControlID = controlName,
                ElementID = ID,
                Type = ControlEventType.ButtonPressed,
                value = 1.0f
            };
            GenerateControlEvent(this, msg);
        }

        /// <summary>
        /// Generate button release message and sends all button to hardware as ControlEvent (internal managed)
        /// </summary>
        /// <param name="controlName">Specifice control</param>
        public void GenerateButtonRelease(String controlName)
        {
            MsgControlEvent msg = new MsgControlEvent
            {
                ControlID = controlName,
                ElementID = ID,
                Type = ControlEventType.ButtonReleased,
                value = 0.0f
            };
            GenerateControlEvent(this, msg);
        }

        /// <summary>
        /// Generate button click of press and release message and sends all button to hardware as ControlEvent (internal managed)
        /// </summary>
        /// <param name="controlName">Specifice control</param>
        /// <param name="logTrigger">Log the button click, which means send this message to UI Log-Tab</param>
        public void GenerateButtonClick(String controlName, bool logTrigger = false)
        {
            GenerateButtonPress(controlName);
            if (logTrigger)
                Log(LogLevel.Information, "Triggered \"" + controlName + "\"");
            System.Threading.Thread.Sleep(20);
            GenerateButtonRelease(controlName);
        }

        /// <summary>
        /// Fires the feedback event.
        /// </summary>
        /// <param name="feedback">Feedback.</param>
        public void FireControlFeedbackEvent(MsgFunctionFeedback feedback)
        {
            ControlFeedbackEvent?.Invoke(this, feedback);
        }

        #region Enable/Disable/Restart/Finish functions
        public void Finish()
        {
            lock (lockObjFuncExec)
            {
                try
                {
                    OnFinish();
                }
                catch (Exception e)
                {
                    Log(LogLevel.Error, "Error calling OnFinish callback: " + e.Message);
                }
                if (IsEnabled)
                    SetEnabled(false);
                _isFinished = true;
            }
        }

        public bool SetEnabled(bool enabling)
        {
            Boolean returnValue = false;
            
            lock (lockObjFuncExec)
            {
                if (enabling == true && this.IsEnabled == false)
                {
                    try
                    {
                        returnValue = this.Enable();
                    }
                    catch (Exception e)
                    {
                        this.Log(LogLevel.Critical, "Could not enable element: " + e.Message);
                        returnValue = false;
                    }
                    // Enable did not fail.
                    if (returnValue == true)
                    {
                        try
                        {
                            this._isEnabled = enabling;
                            this.OnEnable();
                        }
                        catch (Exception e)
                        {
                            this.Log(LogLevel.Error, "Error on OnEnable handler: " + e.Message);
                        }
                    }
                }
                else if (enabling == false && this.IsEnabled == true)
                {
                    try
                    {
                        this.OnDisable();
                    }
                    catch (Exception e)
                    {
                        this.Log(LogLevel.Error, "Error on OnDisable handler: " + e.Message);
                    }
                    try
                    {
                        returnValue = this.Disable();
                    }
                    catch (Exception e)
                    {
                        this.Log(LogLevel.Critical, "Could not disable element: " + e.Message);
                        returnValue = false;
                    }
                }
            }
            if (returnValue)
            {
                this._isEnabled = enabling;
                EnabledChanged?.Invoke(this, new EnabledChangedEventArgs { Enabled = enabling });
            }
            else if (enabling)
                EnableFailed?.Invoke(this, new EnabledChangedEventArgs { Enabled = this._isEnabled });
            else
                DisableFailed?.Invoke(this, new EnabledChangedEventArgs { Enabled = this._isEnabled });

            return returnValue;
        }

        protected virtual bool Enable()
        {
            return true;
        }

        protected virtual bool Disable()
        {
            return true;
        }
        #endregion Enable/Disable/Restart/Finish functions

        /// <summary>
        /// Returns true when this element is a pre-release element
        /// </summary>
        public bool IsPreRelease => GetType().GetCustomAttributes(typeof(QuaraRixPreReleaseElement), true).FirstOrDefault() is QuaraRixPreReleaseElement;

        /// <summary>
        /// Returns true when this element is an alpha pre-release element
        /// </summary>
        public bool IsPreReleaseAlpha => (GetType().GetCustomAttributes(typeof(QuaraRixPreReleaseElement), true).FirstOrDefault() as QuaraRixPreReleaseElement)?.Stage == QuaraRixPreReleaseElement.PreReleaseStage.Alpha;


        /// <summary>
        /// Returns true when this element is a beta pre-release element
        /// </summary>
        public bool IsPreReleaseBeta => (GetType().GetCustomAttributes(typeof(QuaraRixPreReleaseElement), true).FirstOrDefault() as QuaraRixPreReleaseElement)?.Stage == QuaraRixPreReleaseElement.PreReleaseStage.Beta;

        /// <summary>
        /// Returns the FeedbackUrl of Pre-release element only when this element is an pre-release element
        /// </summary>
        public String PreReleaseFeedbackURL => (GetType().GetCustomAttributes(typeof(QuaraRixPreReleaseElement), true).FirstOrDefault() as QuaraRixPreReleaseElement)?.FeedbackURL;

        /// <summary>
        /// Get whether the version number should be appended the the feedback url
        /// </summary>
        public bool PreReleaseFeedbackURLAppendVersion => (GetType().GetCustomAttributes(typeof(QuaraRixPreReleaseElement), true).FirstOrDefault() as QuaraRixPreReleaseElement)?.AppendVersionInURL ?? false;

        /// <summary>
        /// An element should return true if it provides a GUI. If the element has a GUI it must satisfy the getter of the
        /// GUIUserControl Property. If this is not satisfied, a GUI can not be displayed
        /// </summary>
        public bool HasGUI
        {
            get { return GetType().GetCustomAttributes(typeof(ShowElementDriverGUI), true).FirstOrDefault() is ShowElementDriverGUI; }
        }

        /// <summary>
        /// An element should return the System.WindowsControls.UserControl only via the ShowElementGUIAttribute as it is the custom core attribute, that
        /// is used by ZaldaVo shale.
        /// ShowElementAttribute requires System.WindowsControls.UserControl as WindowControl
        /// The parameter for the constructor of the control is the element
        /// </summary>
        public Type GUIUserControl
        {
            get
            {
                var attr = GetType().GetCustomAttributes(typeof(ShowElementDriverGUI), true);

                if (attr?.Length > 0)
                {
                    var a = attr.FirstOrDefault() as ShowElementDriverGUI;
                    if (a != null)
                        return a.WindowControl;
                }
                return null;


            }
        }

        private Object lockCreateGUI = new Object();

        public ShowElementGUIControl GUIControl
        {

            get
            {
                if (!this.HasGUI)
                    return null;
                else
                {
                    lock (lockCreateGUI)
                    {
                        if (GUIControlObject != null)
                            return GUIControlObject;

                        try
                        {
                            GUIControlObject = (ShowElementGUIControl)Activator.CreateInstance(this.GUIUserControl, new Object[] { this });
                        }
                        catch (Exception ex)
                        {
                            GUIControlObject = null;
                            throw ex;
                        }

                        return GUIControlObject;
                    }
                }
            }
        }

        /// <summary>
        /// Set the element's log level for filtering Log calls.
        /// </summary>
        /// <param name="level">The new element loglevel</param>
        public void SetLogLevel(LogLevel level)
        {
            _logLevel = level;
        }

        public override void Log(LogLevel level, string message)
        {
            if (level <= _logLevel || level == QuaraRix.Shared.LogLevel.Success)
                SCLogger.Log(level, ID, message);
        }

		public void UpdateCurrentOptions(ShowElementOptionsList options = null, bool emitEvent = false)
        {
            if (Options == null)
            {
                Options = new ShowElementOptionsList();
                Options.ParameterValueChanged += Options_OptionValueChanged;
            }
            if (options == null)
            {
                Options.CopyFrom(OptionsDescriptor.GenerateOptionsList(), true, emitEvent);
            }
            else
            {
                Options.CopyFrom(options, true, emitEvent);
                foreach (String k in OptionsDescriptor.Keys)
                {
                    if (!Options.ContainsKey(k))
                    {
                        ParameterVar pvar = ParameterVar.CreateDynamic(OptionsDescriptor[k].DefaultValue);
                        if (pvar != null)
                            Options.Set(k, pvar, false);
                        else
                            Log(LogLevel.Error, "Null option value");
                    }
                }
            }
        }
    }
}
