/*
 * Tracks named dependencies and tells subscribers when all the names they listed are created, up
 * or down. Public calls update DependencyData entries in a case-insensitive dictionary and queue
 * work items on a WorkHandler. A single worker thread, started when the first item is queued,
 * drains that queue while holding cynotor.ng.synchronization. For each item it walks the
 * subscriptions, moves each DependencySubscription through its states and calls the IDependency
 * callbacks. Subscribe also checks the current state and, when its dependencies are already
 * created or up, sends those first notifications from a separate thread under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;
using Cynotor.Ng.ThreadPool;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.DependencyV2.Private
{
    /// <summary>
    /// One record per dependency name. CreateGet makes it the first time a name is mentioned, so
    /// Subscribe or SignalUp can create an entry before Created is ever called for it.
    /// </summary>
    public class DependencyData
    {
        public String Name;
        public object SystemReference;
        /// <summary>
        /// Changed only by SignalUp and SignalDown, and each changes it only when the value
        /// actually flips, so each real transition queues exactly one notification.
        /// </summary>
        public bool IsUp;
        public bool Created;
        /// <summary>
        /// Set by Created; it falls back to Name when no configuration name is given, and it is
        /// null until then.
        /// </summary>
        public String ConfigurationName;
        /// <summary>
        /// NotifyNewEnforcedStatusThread writes this on every entry that exists at that moment;
        /// entries created later keep false.
        /// </summary>
        public bool IsUserEnforcedDown;

        public DependencyData(string name)
        {
            this.Name = name;
            this.SystemReference = null;
            this.Created = false;
            this.IsUp = false;
            this.IsUserEnforcedDown = false;
        }
    }

    public class DependencyImplementation : Dependency
    {
        /// <summary>
        /// The one shared instance; the constructor is protected, so only subclasses can make more.
        /// </summary>
        public static readonly DependencyImplementation Instance = new DependencyImplementation();

        /// <summary>
        /// Uses the current culture and ignores case, so "Db" and "DB" share one entry. Entries are
        /// never removed.
        /// </summary>
        private Dictionary<String, DependencyData> _depencies;

        /// <summary>
        /// Key and value are the same DependencySubscription object, which Subscribe hands back as
        /// the system reference; Unsubscribe uses that object as the key.
        /// </summary>
        private Dictionary<Object, DependencySubscription> _subscriptions;

        /// <summary>
        /// Holds the last enforced status the worker applied. NotifyUpThread reads it to park newly
        /// up subscriptions in EnforcedDown without a callback.
        /// </summary>
        private Boolean _UserEnforcedDown;

        private WorkHandler _WorkHandler;

        /// <summary>
        /// One queued request. The dependency name is "" for NotifyNewEnforcedStatus, and
        /// enforcedStatus matters only for that kind of request.
        /// </summary>
        private class WorkToDo
        {
            public enum EWorkType
            {
                NotifyDown,
                NotifyUp,
                NotifyCreated,
                NotifyNewEnforcedStatus
            }

            private EWorkType _EWork;

            private String _DependencyName;

            private Boolean _EnforcedStatus;

            public WorkToDo(EWorkType eWork, String depencyName, Boolean enforcedStatus = false)
            {
                this._EWork = eWork;
                this._DependencyName = depencyName;
                this._EnforcedStatus = enforcedStatus;
            }

            public EWorkType work => _EWork;

            public String dependency => _DependencyName;

            public Boolean enforcedStatus => _EnforcedStatus;
        }

        /// <summary>
        /// Producer/consumer queue: the Notify methods enqueue an item and signal the event, and
        /// one pool thread waits on the event and processes items in FIFO order.
        /// </summary>
        private class WorkHandler
        {
            private Queue<WorkToDo> _myQueue = new Queue<WorkToDo>();

            /// <summary>
            /// A manual-reset event stays signalled until Reset. Several Set calls made before the
            /// thread wakes therefore lead to a single pass that drains every item.
            /// </summary>
            private ManualResetEvent _event = new ManualResetEvent(false);

            private Boolean _End;

            private Boolean _Started;

            private DependencyImplementation _Instance;

            public WorkHandler(DependencyImplementation instance)
            {
                this._Instance = instance;
                this._End = false;
                this._Started = false;
            }

            /// <summary>
            /// Only raises the flag and wakes the thread. Items already queued are still processed
            /// in that last pass before the loop ends. Items queued later are never handled,
            /// because _Started stays true and no new thread starts.
            /// </summary>
            public void Cancel()
            {
                this._End = true;
                _event.Set();
            }

            /// <summary>
            /// Start comes first so the very first queued item also launches the worker; Set then
            /// wakes it.
            /// </summary>
            public void NotifyDown(String dependency)
            {
                Start();
                _myQueue.Enqueue(new WorkToDo(WorkToDo.EWorkType.NotifyDown, dependency));
                _event.Set();
            }

            public void NotifyUp(String dependency)
            {
                Start();
                _myQueue.Enqueue(new WorkToDo(WorkToDo.EWorkType.NotifyUp, dependency));
                _event.Set();
            }

            public void NotifyCreated(String dependency)
            {
                Start();
                _myQueue.Enqueue(new WorkToDo(WorkToDo.EWorkType.NotifyCreated, dependency));
                _event.Set();
            }

            /// <summary>
            /// The name is left empty because an enforced status applies to every dependency at
            /// once.
            /// </summary>
            public void NotifyNewEnforcedStatus(Boolean Down)
            {
                Start();
                _myQueue.Enqueue(new WorkToDo(WorkToDo.EWorkType.NotifyNewEnforcedStatus, "", Down));
                _event.Set();
            }

            private void Start()
            {
                if (!this._Started)
                {
                    _Started = true;
                    cynotor.ng.threadpool.StartThread("WorkThread_depencyV2", () => WorkHandlerThread());
                }
            }

            /// <summary>
            /// Every callback from queued work runs on this thread while it holds
            /// cynotor.ng.synchronization.
            /// </summary>
            private void WorkHandlerThread()
            {
                while(!this._End)
                {
                    _event.WaitOne();
                    lock(cynotor.ng.synchronization)
                    {
                        // The event is reset before draining, not after. An item queued during the
                        // drain sets the event again, so the next WaitOne returns at once and that
                        // item is not left waiting.
                        _event.Reset();
                        while (_myQueue.Count > 0)
                        {
                            WorkToDo itemToProcess = _myQueue.Dequeue();

                            switch (itemToProcess.work)
                            {
                                case WorkToDo.EWorkType.NotifyNewEnforcedStatus:
                                    _Instance.NotifyNewEnforcedStatusThread(itemToProcess.enforcedStatus);
                                    break;
                                case WorkToDo.EWorkType.NotifyCreated:
                                    _Instance.NotifyCreatedThread(itemToProcess.dependency);
                                    break;
                                case WorkToDo.EWorkType.NotifyUp:
                                    _Instance.NotifyUpThread(itemToProcess.dependency);
                                    break;
                                case WorkToDo.EWorkType.NotifyDown:
                                    _Instance.NotifyDownThread(itemToProcess.dependency);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The case-insensitive comparer makes every name lookup ignore case. The WorkHandler is
        /// created here, but its thread starts only when the first notification is queued.
        /// </summary>
        protected DependencyImplementation()
        {
            _depencies = new Dictionary<String, DependencyData>(StringComparer.CurrentCultureIgnoreCase);
            _subscriptions = new Dictionary<Object, DependencySubscription>();
            _UserEnforcedDown = false;
            _WorkHandler = new WorkHandler(this);
        }

        /// <summary>
        /// Returns a new list, so callers can enumerate it while the dictionary changes. The items
        /// are the same DependencyData objects, because they are references.
        /// </summary>
        public IEnumerable<DependencyData> GetStats
        {
            get
            {
                List<DependencyData> resultList = new List<DependencyData>();
                foreach(DependencyData item in _depencies.Values)
                {
                    resultList.Add(item);
                }
                return resultList;
            }
        }

        /// <summary>
        /// Stops the worker thread; dependency and subscription state is left as it is.
        /// </summary>
        public void Cancel()
        {
            _WorkHandler.Cancel();
        }

        /// <summary>
        /// Records the system reference and queues NotifyCreated. The create-once check looks at
        /// SystemReference, not Created, so a second call is rejected only when the first call
        /// passed a non-null reference. Example: a null or empty configurationName stores
        /// ConfigurationName = Name.
        /// </summary>
        public void Created(String dependencyName, Object systemRefOfDependency, String configurationName)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Dependency, this, "Created"))
            {
                AlarmOn(dependencyName);
                DependencyData data = CreateGet(dependencyName);
                if (data.SystemReference != null)
                    throw new ArgumentException("You can only create a dependency once!");
                data.Created = true;
                data.SystemReference = systemRefOfDependency;
                if (String.IsNullOrEmpty(configurationName))
                {
                    data.ConfigurationName = data.Name;
                }
                else
                {
                    data.ConfigurationName = configurationName;
                }
                _WorkHandler.NotifyCreated(dependencyName);
            }
        }

        /// <summary>
        /// Uses the enum member's name as the key; the third argument becomes the configuration
        /// name.
        /// </summary>
        public void Created(Enum dependencyName, Object systemRefOfDependency, String description)
        {
            this.Created(dependencyName.ToString(), systemRefOfDependency, description);
        }

        /// <summary>
        /// Throws if the dependency was never created. Even then, CreateGet has already added an
        /// entry for an unknown name, and that entry stays. Calling it when the dependency is
        /// already up does nothing and queues nothing.
        /// </summary>
        public void SignalUp(String dependencyName)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Dependency, this, "SignalUp"))
            {
                AlarmOff(dependencyName);
                DependencyData data = CreateGet(dependencyName);
                if (!data.Created)
                    throw new ArgumentException("You can not signal a dependency up before it was created!");
                if (data.IsUp)
                    return;
                data.IsUp = true;

                _WorkHandler.NotifyUp(dependencyName);
            }
        }

        public void SignalUp(Enum dependencyName)
        {
            this.SignalUp(dependencyName.ToString());
        }

        /// <summary>
        /// Mirrors SignalUp. A dependency that is already down, or was never up, queues no work.
        /// </summary>
        public void SignalDown(String dependencyName)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Dependency, this, "SignalDown"))
            {
                AlarmOn(dependencyName);
                DependencyData data = CreateGet(dependencyName);
                if (!data.Created)
                    throw new ArgumentException("You can not signal a dependency down before it was created!");
                if (!data.IsUp)
                    return;
                data.IsUp = false;

                _WorkHandler.NotifyDown(dependencyName);
            }
        }

        public void SignalDown(Enum dependencyName)
        {
            this.SignalDown(dependencyName.ToString());
        }

        /// <summary>
        /// Only queues the request; _UserEnforcedDown and each entry's flag change later, on the
        /// worker thread.
        /// </summary>
        public void UserEnforcedDown(bool down)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Dependency, this, "UserEnforcedDown"))
            {
                _WorkHandler.NotifyNewEnforcedStatus(down);
            }
        }

        /// <summary>
        /// Registers the subscription before any notification can reach it, then calls CreateGet
        /// for each name, so the later dictionary indexing in the notify methods always finds an
        /// entry. With an empty list both flags stay true, so the new thread sends Created and then
        /// Up at once. Duplicate names, including ones that differ only in case, make
        /// references.Add throw in the notify methods.
        /// </summary>
        public void Subscribe(IDependency interfaceDependency, object clientReference, out object systemReferenceSubscription, params string[] dependencies)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Dependency, this, "Subscribe"))
            {
                DependencySubscription subscription = new DependencySubscription(interfaceDependency, dependencies, clientReference);
                systemReferenceSubscription = subscription;
                _subscriptions.Add(systemReferenceSubscription, subscription);
                /* check if dependencies are available */
                Boolean AllCreated = true;
                Boolean AllUp = true;
                foreach (String dependencyName in dependencies)
                {
                    DependencyData dependency = this.CreateGet(dependencyName);
                    if (!dependency.Created)
                        AllCreated = false;
                    if (!dependency.IsUp)
                        AllUp = false;
                }
                // Example: A is created but not up and B is created and up, so AllCreated is true
                // and AllUp false. The thread sends Created, then checks IsUp again before
                // deciding on Up.
                if (AllCreated || AllUp)
                {
                    /* cannot use notify up from subscribe: possible race condition: potential deadlock!
                     * instead use own thread
                     */
                    cynotor.ng.threadpool.StartThread("NotifyAtsubscription", () => NotifyAtSubscriptionThread(subscription, AllCreated, AllUp));
                }
            }
        }

        /// <summary>
        /// Converts each enum value to its name, keeping the order, and passes the names to the
        /// string overload.
        /// </summary>
        public void Subscribe(IDependency interfaceDependency, object clientReference, out object systemReferenceSubscription, params Enum[] dependencies)
        {
            string[] myStringDependencies = new string[dependencies.Length];
            int i = 0;
            foreach (Enum dependency in dependencies)
                myStringDependencies[i++] = dependency.ToString();
            this.Subscribe(interfaceDependency, clientReference, out systemReferenceSubscription, myStringDependencies);
        }

        /// <summary>
        /// Removing a subscription that is not registered does nothing. A
        /// NotifyAtSubscriptionThread that already captured the subscription can still call it
        /// back.
        /// </summary>
        public void Unsubscribe(object systemReferenceSubscription)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Dependency, this, "Unsubscribe"))
            {
                DependencySubscription subscription = systemReferenceSubscription as DependencySubscription;
                if (subscription == null)
                    throw new ArgumentException("systemReferenceSubscription appears not to be a valid subscription");

                _subscriptions.Remove(systemReferenceSubscription);
            }
        }

        /// <summary>
        /// Unlike CreateGet, this never adds an entry. It returns null for an unknown name and for
        /// a name that has not been created yet.
        /// </summary>
        public object QuerySystemReference(string dependencyName)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Dependency, this, "QuerySystemReference"))
            {
                DependencyData data;
                if (!_depencies.TryGetValue(dependencyName, out data))
                    return null;
                if (data.Created == false)
                    return null;

                return data.SystemReference;
            }
        }

        public object QuerySystemReference(Enum dependencyName)
        {
            return this.QuerySystemReference(dependencyName.ToString());
        }

        /// <summary>
        /// Gets or inserts an entry. Lookup ignores case, so the first spelling becomes Name: after
        /// CreateGet("Db"), CreateGet("DB") returns the entry named "Db".
        /// </summary>
        private DependencyData CreateGet(String Name)
        {
            DependencyData data;
            if (!_depencies.TryGetValue(Name, out data))
            {
                data = new DependencyData(Name);
                _depencies.Add(Name, data);
            }
            return data;
        }

        /// <summary>
        /// The state checks stop it from repeating a callback the worker already sent. If
        /// NotifyCreatedThread already moved the subscription to Created, the Created branch is
        /// skipped. Up is sent only from the Created state.
        /// </summary>
        private void NotifyAtSubscriptionThread(DependencySubscription subscription, Boolean AllCreated, Boolean AllUp)
        {
            lock(cynotor.ng.synchronization)
            {
                if (AllCreated)
                {
                    Dictionary<String, Object> references = new Dictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase);
                    foreach (String dependencyName in subscription.Dependencies)
                    {
                        // The indexer cannot miss, because Subscribe called CreateGet for every
                        // listed name.
                        references.Add(dependencyName, this._depencies[dependencyName].SystemReference);
                    }
                    if (subscription.MyState == DependencySubscription.State.NotCreated)
                    {
                        subscription.MyState = DependencySubscription.State.Created;
                        subscription.InterfaceDependency.IDependency_Created(subscription, subscription.ClientReference, references);
                    }
                }
                // IsUp is checked again here, so dependencies that came up after Subscribe ran
                // still lead to an Up callback.
                if (AllUp || subscription.Dependencies.All(dependencyName => this._depencies[dependencyName].IsUp))
                {
                    if (subscription.MyState == DependencySubscription.State.Created)
                    {
                        subscription.MyState = DependencySubscription.State.Up;
                        subscription.InterfaceDependency.IDependency_Up(subscription, subscription.ClientReference);
                    }
                }
            }
        }

        private void AlarmOn(String dependency)
        {
        }

        private void AlarmOff(String dependency)
        {
        }

        /* these pears are the thread methods */

        private void NotifyNewEnforcedStatusThread(Boolean down)
        {
            // Loops over all subscriptions once for each entry that is up, whether or not the
            // subscription lists that entry. Example: two entries up, one subscription in Up,
            // down=true: the first entry moves it to EnforcedDown and calls IDependency_Down, and
            // the second entry finds it already EnforcedDown and skips it. If no entry is up,
            // nothing changes.
            using (CLogTrace.FwFunctionEntry(Activity.Dependency, this, "NotifyNewEnforcedStatusThread"))
            {
                _UserEnforcedDown = down;
                // Working on ToList snapshots means entries or subscriptions added from inside a
                // callback cannot break this enumeration.
                foreach (DependencyData data in _depencies.Values.ToList())
                {
                    data.IsUserEnforcedDown = down;
                    if (data.IsUp == true)
                    {
                        foreach (DependencySubscription subscription in _subscriptions.Values.ToList())
                        {
                            if (down)
                            {
                                if (subscription.MyState == DependencySubscription.State.Up)
                                {
                                    subscription.MyState = DependencySubscription.State.EnforcedDown;
                                    subscription.InterfaceDependency.IDependency_Down(subscription, subscription.ClientReference);
                                }
                            }
                            else
                            {
                                if (subscription.MyState == DependencySubscription.State.EnforcedDown)
                                {
                                    subscription.MyState = DependencySubscription.State.Up;
                                    subscription.InterfaceDependency.IDependency_Up(subscription, subscription.ClientReference);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void NotifyCreatedThread(string dependency)
        {
            // Handles only NotCreated subscriptions that list this name, comparing in lower case.
            // Example: a subscription on A and B gets nothing when A is created, then one
            // IDependency_Created with both references once B is created.
            using (CLogTrace.FwFunctionEntry(Activity.Dependency, this, "NotifyCreatedThread"))
            {
                CLogTrace.Instance.FwTraceFunctionParameter(Activity.Dependency, "Dependency", dependency);

                String Name = dependency.ToLower();
                foreach (DependencySubscription subscription in _subscriptions.Values.ToList())
                {
                    if (subscription.MyState == DependencySubscription.State.NotCreated)
                    {
                        Boolean found = false;
                        foreach (String dependent in subscription.Dependencies)
                        {
                            if (dependent.ToLower() == Name)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            Dictionary<String, Object> references = new Dictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase);
                            Boolean allCreated = true;
                            foreach (String dependent in subscription.Dependencies)
                            {
                                // If one name is not yet created, the loop stops early and the
                                // partly filled references are thrown away.
                                if (_depencies[dependent].Created != true)
                                {
                                    allCreated = false;
                                    break;
                                }
                                references.Add(dependent, _depencies[dependent].SystemReference);
                            }
                            if (allCreated)
                            {
                                subscription.MyState = DependencySubscription.State.Created;
                                subscription.InterfaceDependency.IDependency_Created(subscription, subscription.ClientReference, references);
                            }
                        }
                    }
                }
            }
        }

        private void NotifyUpThread(string dependency)
        {
            // Handles Created, Down and EnforcedDown subscriptions that list this name; a
            // NotCreated subscription never goes up here. Here allCreated is true when every
            // listed dependency is up.
            using (CLogTrace.FwFunctionEntry(Activity.Dependency, this, "NotifyUpThread"))
            {
                CLogTrace.Instance.FwTraceFunctionParameter(Activity.Dependency, "Dependency", dependency);

                String Name = dependency.ToLower();
                foreach (DependencySubscription subscription in _subscriptions.Values.ToList())
                {
                    if (subscription.MyState == DependencySubscription.State.Created || subscription.MyState == DependencySubscription.State.EnforcedDown || subscription.MyState == DependencySubscription.State.Down)
                    {
                        Boolean found = false;
                        foreach (String dependent in subscription.Dependencies)
                        {
                            if (dependent.ToLower() == Name)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            Boolean allCreated = true;
                            foreach (String dependent in subscription.Dependencies)
                            {
                                if (_depencies[dependent].IsUp != true)
                                {
                                    allCreated = false;
                                    break;
                                }
                            }
                            if (allCreated)
                            {
                                // While the user enforces down, the subscription is parked in
                                // EnforcedDown with no callback. A later
                                // NotifyNewEnforcedStatusThread(false) raises Up for it, provided
                                // some dependency is up then.
                                if (_UserEnforcedDown)
                                {
                                    subscription.MyState = DependencySubscription.State.EnforcedDown;
                                }
                                else
                                {
                                    subscription.MyState = DependencySubscription.State.Up;
                                    subscription.InterfaceDependency.IDependency_Up(subscription, subscription.ClientReference);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void NotifyDownThread(string dependency)
        {
            // A subscription in EnforcedDown also receives IDependency_Down here. From Down,
            // NotifyUpThread can bring it back to Up.
            using (CLogTrace.FwFunctionEntry(Activity.Dependency, this, "NotifyDownThread"))
            {
                CLogTrace.Instance.FwTraceFunctionParameter(Activity.Dependency, "Dependency", dependency);

                String Name = dependency.ToLower();
                foreach (DependencySubscription subscription in _subscriptions.Values.ToList())
                {
                    // NotCreated, Down and Created subscriptions are skipped; only those that are
                    // up or enforced down are reported down.
                    if (subscription.MyState != DependencySubscription.State.Down && subscription.MyState != DependencySubscription.State.Created && subscription.MyState != DependencySubscription.State.NotCreated)
                    {
                        Boolean found = false;
                        foreach (String dependent in subscription.Dependencies)
                        {
                            if (dependent.ToLower() == Name)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            subscription.MyState = DependencySubscription.State.Down;
                            subscription.InterfaceDependency.IDependency_Down(subscription, subscription.ClientReference);
                        }
                    }
                }
            }
        }
    }
}
