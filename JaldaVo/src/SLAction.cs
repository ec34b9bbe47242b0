/*
 * Routes requests from UI code to a host in two ways. Perform, PerformW and PerformWithSLArgs
 * store the action name and parameter in static fields, raise the bubbling "Importer" routed event
 * on the owner element, and return whatever ReturnVal holds afterwards. DoAction instead calls the
 * static _slactionhandler delegate with an SLCommandArgs: on the caller's thread when it is STA,
 * otherwise on a new STA thread it waits for. The Get helpers wrap a value in SLCommandArgs or
 * SLGetInfo, run DoAction on a fresh instance, and read the result back from the same object.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Threading;

namespace JaldaVo
{
    public class SLAction
    {
        /// <summary>
        /// Static, so every SLAction instance shares the same last action; the instance property is
        /// only a view onto it.
        /// </summary>
        private static string _LastAction;
        public string Action
        {
            get
            {
                return _LastAction;
            }
            set
            {
                // The setter turns null into "", but Perform and its siblings write the fields
                // directly, so a null Parameter stays null.
                if (value == null)
                    _LastAction = "";
                else
                    _LastAction = value;
            }
        }

        private static string _LastActionParam;
        public string ActionParam
        {
            get
            {
                return _LastActionParam;
            }
            set
            {
                if (value == null)
                    _LastActionParam = "";
                else
                    _LastActionParam = value;
            }
        }

        /// <summary>
        /// Reset to "" by Perform and PerformW before raising, so it reads "" unless a handler sets
        /// it during the synchronous RaiseEvent.
        /// </summary>
        public object ReturnVal { get; set; }

        /// <summary>
        /// Element the routed event is raised on and handlers attach to. When no owner is given it
        /// is a fresh detached UIElement, so events then reach only handlers added through
        /// ActionHandler.
        /// </summary>
        private UIElement _Owner = null;

        // Events action, Callbacks not used
        public static RoutedEvent ActionEvent;

        /// <summary>
        /// Subscribing attaches the handler to the owner element for ActionEvent, not to this
        /// object.
        /// </summary>
        public event RoutedEventHandler ActionHandler
        {
            add { _Owner.AddHandler(ActionEvent, value); }
            remove { _Owner.RemoveHandler(ActionEvent, value); }
        }

        /// <summary>
        /// RaiseEvent runs all handlers before returning, so handlers read the statics and set
        /// ReturnVal within this call.
        /// </summary>
        public virtual object Perform(string strAction, string Parameter = null)
        {
            ReturnVal = "";
            RoutedEventArgs args = new RoutedEventArgs();
            args.RoutedEvent = ActionEvent;
            _LastAction = strAction;
            _LastActionParam = Parameter;
            _Owner.RaiseEvent(args);
            return ReturnVal;
        }

        public virtual object PerformW(string strAction, string Parameter = null)
        {
            ReturnVal = "";
            RoutedEventArgsW args = new RoutedEventArgsW();
            args.RoutedEvent = ActionEvent;
            _LastAction = strAction;
            _LastActionParam = Parameter;
            _Owner.RaiseEvent(args);
            return ReturnVal;
        }

        /// <summary>
        /// The caller supplies the args object, letting handlers return data through args.m_args
        /// instead of ReturnVal; ReturnVal is not reset here.
        /// </summary>
        public virtual void PerformWithSLArgs(string strAction, string Parameter, SLRoutedEventArgs args)
        {
            _LastAction = strAction;
            _LastActionParam = Parameter;
            args.RoutedEvent = ActionEvent;
            _Owner.RaiseEvent(args);
        }

        /// <summary>
        /// Static and shared by every instance, so setting StudioLineActionHandler on one SLAction
        /// affects all DoAction calls.
        /// </summary>
        public static SLActionHandler _slactionhandler;
        public SLActionHandler StudioLineActionHandler
        {
            get
            {
                return _slactionhandler;
            }
            set
            {
                _slactionhandler = value;
            }
        }

        /// <summary>
        /// Returns args.m_EventResult, which stays false when no handler is set. Example: called
        /// from a thread-pool (MTA) thread, the handler runs on a new STA thread and this call
        /// blocks on Join until it finishes; called on an STA thread, it runs inline.
        /// </summary>
        public bool DoAction (SLCommandArgs args)
        {
            // Call the action handler, directly or in thread
            if (_slactionhandler != null)
            {
                if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
                {
                    Thread t = new Thread(DoActionThreadFunc);
                    t.TrySetApartmentState(ApartmentState.STA);
                    t.Start(args);
                    t.Join();
                }
                else
                {
                    _slactionhandler.DynamicInvoke(new object[] { args });
                }
            }

            return args.m_EventResult;
        }

        static void DoActionThreadFunc(object args)
        {
            // Call the action handler In Thread*
            if (_slactionhandler != null)
            {
                _slactionhandler.DynamicInvoke(new object[] { args });
            }
        }

        /// <summary>
        /// ActionEvent is registered once per process, by whichever constructor runs first; the
        /// null check keeps later constructors from registering the name again, and the owner type
        /// of that first call is the one kept.
        /// </summary>
        public SLAction(Control owner)
        {
            _Owner = owner;
            if (_Owner == null)
                _Owner = new UIElement();
            if (ActionEvent == null)
                ActionEvent = EventManager.RegisterRoutedEvent("Importer",
                    RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Control));
        }

        public SLAction(Window owner)
        {
            _Owner = owner;
            if (_Owner == null)
                _Owner = new UIElement();
            if (ActionEvent == null)
                ActionEvent = EventManager.RegisterRoutedEvent("Importer",
                    RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Window));
        }

        public SLAction()
        {
            _Owner = new UIElement();
            if (ActionEvent == null)
                ActionEvent = EventManager.RegisterRoutedEvent("Importer",
                    RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UIElement));
        }

        public class SLActionThread
        {
            public class SLActionThreadData
            {
                public SLAction _actH;
                public SLRoutedEventCommands _cmd;
                public object _obj;

                public SLActionThreadData(SLAction sender, SLRoutedEventCommands cmd, object obj, RunWorkerCompletedEventHandler completedHandler)
                {
                    // Copy all known properties to _threadData object (SLActionThreadData)
                    this._actH = sender;
                    this._cmd = cmd;
                    this._obj = obj;
                }
            }

            private SLActionThreadData _threadData;

            public SLActionThread(SLActionThreadData data)
            {
                _threadData = data;
            }

            /// <summary>
            /// Builds a new SLCommandArgs from the copied command and object. The Command string is
            /// dropped, and a result stored in m_EventResult or a replaced m_EventObject never
            /// reaches the caller's args.
            /// </summary>
            public void SLActionThreadFunc()
            {
                // Must work as first place, other parameteres will be sent down later.
                SLCommandArgs args = new SLCommandArgs(_threadData._cmd, _threadData._obj);
                _threadData._actH.DoAction(args);
            }
        }

        /// <summary>
        /// Returns immediately. A BackgroundWorker runs DoActionInBackground, which starts an STA
        /// thread and waits for it; completedHandler, when given, fires after that. Inside the STA
        /// thread, DoAction calls the handler inline.
        /// </summary>
        public void DoActionInThread(SLCommandArgs args, RunWorkerCompletedEventHandler completedHandler)
        {
            // Easier/Cleaner way to handle Threads
            SLActionThread.SLActionThreadData threadData = new SLActionThread.SLActionThreadData(this, 
                args.m_eEventCmd, args.m_EventObject, completedHandler);
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(DoActionInBackground);
            if (completedHandler != null)
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(completedHandler);
            worker.RunWorkerAsync(threadData);
        }

        void DoActionInBackground(object sender, DoWorkEventArgs e)
        {
            // Only accept DoWorkEventArgs arg
            Thread t = new Thread(new SLActionThread((SLActionThread.SLActionThreadData)e.Argument).SLActionThreadFunc);
            t.TrySetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
        }

        /// <summary>
        /// The handler is expected to replace m_EventObject with a string. With no handler set, the
        /// input string comes back unchanged, and null input returns "".
        /// </summary>
        public string GetStringValue(SLRoutedEventCommands type, string strParam)
        {
            if (strParam == null)
                strParam = "";
            SLCommandArgs args = new SLCommandArgs(type, strParam);

            SLAction act = new SLAction();
            act.DoAction(args);
            return  (string)args.m_EventObject;
        }

        /// <summary>
        /// The unboxing cast needs the handler to leave an int in m_EventObject. With no handler,
        /// GetIntValue(cmd, 5) returns 5.
        /// </summary>
        public int GetIntValue(SLRoutedEventCommands type, int nIntParm = 0)
        {
            // nIntValue default to 0
            int intVar = nIntParm;
            SLCommandArgs args = new SLCommandArgs(type, intVar);
            SLAction act = new SLAction();
            act.DoAction(args);
            intVar = (int)args.m_EventObject;
            return intVar;
        }

        public double GetDoubleValue(SLRoutedEventCommands type, double dDoubleParm = 0)
        {
            // dDoubleParm default to 0
            double dblVar = dDoubleParm;
            SLCommandArgs args = new SLCommandArgs(type, dblVar);
            SLAction act = new SLAction();
            act.DoAction(args);
            dblVar = (double)args.m_EventObject;
            return dblVar;
        }

        /// <summary>
        /// Any nonzero int from the handler gives true. With no handler the input decides, so the
        /// default 0 returns false.
        /// </summary>
        public bool GetBoolValue(SLRoutedEventCommands type, int nIntParm = 0)
        {
            int nBool = nIntParm;
            SLCommandArgs args = new SLCommandArgs(type, nBool);
            SLAction act = new SLAction();
            act.DoAction(args);
            nBool = (int)args.m_EventObject;
            bool bBool = false;
            if (nBool != 0)
            {
                bBool = true;
            }
            return bBool;
        }

        /// <summary>
        /// The handler fills fields of the same instance that is returned. Without a handler the
        /// inputs come back unchanged and m_bOk stays false.
        /// </summary>
        public SLGetInfo GetParams(SLRoutedEventCommands type, bool bParam = false, int nParam = 0, double dParam = 0,
            string sParam = "", object sObject = null)
        {
            SLGetInfo getInfoParam = new SLGetInfo();
            getInfoParam.m_bParam = bParam;
            getInfoParam.m_nParam = nParam;
            getInfoParam.m_dParam = dParam;
            getInfoParam.m_sParam = sParam;
            getInfoParam.m_object = sObject;

            SLCommandArgs args = new SLCommandArgs(type, getInfoParam);
            SLAction act = new SLAction();
            act.DoAction(args);
            return getInfoParam;
        }

        public string GetStringParam(SLRoutedEventCommands type, bool bParam = false, int nParam = 0, double dParam = 0,
            string sParam = "", object sObject = null)
        {
            return GetParams(type, bParam, nParam, dParam, sParam, sObject).m_sParam;
        }

        public int GetIntParam(SLRoutedEventCommands type, bool bParam = false, int nParam = 0, double dParam = 0,
            string sParam = "", object sObject = null)
        {
            return GetParams(type, bParam, nParam, dParam, sParam, sObject).m_nParam;
        }

        public static string GetConnectionString(string sTableName)
        {
            SLAction action = new SLAction();
            return action.GetStringValue(SLRoutedEventCommands.GetConnectionString, sTableName);
        }

        public static string GetTableNameForQuery(string sTableName)
        {
            SLAction action = new SLAction();
            return action.GetStringValue(SLRoutedEventCommands.GetTableNameForQuery, sTableName);
        }
    }
}
