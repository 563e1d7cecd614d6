/*
 * Base class for an application service. Explicit IApplicationService lifecycle methods set State
 * around protected virtual hooks that subclasses override, and then report the event to an event
 * source obtained from ILogService. Setting State to a different value first notifies every
 * registered service that implements INotifyApplicationStateChanged. The root view model can be
 * set only while State has not moved past Started.
 */
using System;
using System.Linq;

namespace Intersoft.Crosslight
{
	public abstract class ApplicationServiceBase : IApplicationService, IService, IServiceAccessor
    {
        IApplicationContext context;

        /// <summary>
        /// Listeners are notified before _state is assigned, so reading State inside OnStateChanged
        /// still returns the old value. Assigning the same value notifies no one.
        /// </summary>
        public ApplicationState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                    RaiseApplicationStateChanged(_state, value);

                _state = value;
            }
        }
        ApplicationState _state;

        public ApplicationServiceBase(IApplicationContext context)
        {
            this.context = context;
        }

        #region IApplicationService Members

        public IApplicationContext GetContext()
        {
            return context;
        }

        public virtual IApplicationEventSource EventSource
        {
            // The event source is fetched from ILogService on every access, so each lifecycle
            // method below fetches it twice: once for the null check and once for the call.
            get { return this.GetService<ILogService>().GetEventSource<IApplicationEventSource>(GetType()); }
        }

        /// <summary>
        /// Navigation happens only when the root view model implements INavigable; otherwise the
        /// call does nothing.
        /// </summary>
        public virtual void Navigate(NavigationTarget target)
        {
            if (context.RootViewModel != null)
                if (context.RootViewModel is INavigable)
                    (context.RootViewModel as INavigable).NavigationService.Navigate(target);
        }

        #endregion

        /// <summary>
        /// The Starting change is raised before the subclass hook runs, and the Started change
        /// after it.
        /// </summary>
        void IApplicationService.OnStart(StartParameter parameter)
        {
            State = ApplicationState.Starting;
            OnStart(parameter);
            State = ApplicationState.Started;
            
            if (EventSource != null)
                EventSource.Started();
        }

        void IApplicationService.OnTerminate()
        {
            State = ApplicationState.Terminating;
            OnTerminate();
            State = ApplicationState.Terminated;

            if (EventSource != null)
                EventSource.Terminated();
        }

        /// <summary>
        /// State moves to Inactive before OnPause runs, so the hook already sees the new state.
        /// </summary>
        void IApplicationService.OnPause()
        {
            State = ApplicationState.Inactive;
            OnPause();

            if (EventSource != null)
                EventSource.Paused();
        }

        /// <summary>
        /// Deactivation sets Background and then calls the OnStop hook; no hook named OnDeactivate
        /// exists.
        /// </summary>
        void IApplicationService.OnDeactivate()
        {
            State = ApplicationState.Background;
            OnStop();

            if (EventSource != null)
                EventSource.Deactivated();
        }

        /// <summary>
        /// Unlike start and pause, the hook runs first and State becomes Active afterwards.
        /// </summary>
        void IApplicationService.OnActivate()
        {
            OnActivate();
            State = ApplicationState.Active;

            if (EventSource != null)
                EventSource.Activated();
        }

        void IApplicationService.OnResume()
        {
            OnResume();
            State = ApplicationState.Active;

            if (EventSource != null)
                EventSource.Resumed();
        }

        void IApplicationService.OnNotificationReceived(Notification notification)
        {
            OnNotificationReceived(notification);

            if (EventSource != null)
                EventSource.NotificationReceived(notification);
        }

        void IApplicationService.OnDeviceTokenReceived(DeviceToken deviceToken)
        {
            OnDeviceTokenReceived(deviceToken);

            if (EventSource != null)
                EventSource.DeviceTokenReceived(deviceToken);
        }

        void IApplicationService.OnSync(SyncContext context)
        {
            OnSync(context);

            if (EventSource != null)
                EventSource.Synced(context);
        }

        void IApplicationService.OnCancelSync(SyncContext context)
        {
			OnCancelSync(context);

			if (EventSource != null)
                EventSource.SyncCancelled(context);
        }

		void IApplicationService.OnUserInteraction()
		{
			OnUserInteraction();
		}

        void IApplicationService.OnViewModelNavigated(IViewModel viewModel, NavigatedParameter parameter)
        {
            OnViewModelNavigated(viewModel, parameter);
        }

        void IApplicationService.OnViewModelDisposed(IViewModel viewModel)
        {
            OnViewModelDisposed(viewModel);
        }

        void RaiseApplicationStateChanged(ApplicationState oldState, ApplicationState newState)
        {
            // Every registered IService that implements INotifyApplicationStateChanged is
            // notified, with this instance as the sender.
            var services = ServiceProvider.GetServices<IService>().OfType<INotifyApplicationStateChanged>();

            foreach (var service in services)
                service.OnStateChanged(this, oldState, newState);
        }

        protected virtual void OnSync(SyncContext context) { }

        protected virtual void OnCancelSync(SyncContext context) { }

        protected virtual void OnNotificationReceived(Notification notification) { }

        protected virtual void OnDeviceTokenReceived(DeviceToken deviceToken) { }

        protected virtual void OnStart(StartParameter parameter) { }

        protected virtual void OnActivate() { }

        protected virtual void OnStop() { }

        protected virtual void OnPause() { }

        protected virtual void OnResume() { }

        protected virtual void OnRestart() { }

        protected virtual void OnTerminate() { }

		protected virtual void OnUserInteraction() { }

        protected virtual void OnViewModelNavigated(IViewModel viewModel, NavigatedParameter parameter) { }

        protected virtual void OnViewModelDisposed(IViewModel viewModel) { }

        public virtual void SetRootViewModel<TViewModel>() where TViewModel : class, IViewModel
        {
            // Setting is allowed while State compares at or below Started, so it also works from
            // inside the OnStart hook.
            if (State > ApplicationState.Started)
                throw new Exception("RootViewModel cannot be set after the application has started.");

            GetContext().RootViewModelType = typeof(TViewModel);
        }

        public virtual void SetRootViewModel(IViewModel viewModel)
        {
            if (State > ApplicationState.Started)
                throw new Exception("RootViewModel cannot be set after the application has started.");

            GetContext().RootViewModel = viewModel;
        }

        /// <summary>
        /// Both overloads pass straight through to ServiceProvider.
        /// </summary>
        public TService GetService<TService>() where TService : class, IService
        {
            return ServiceProvider.GetService<TService>();
        }

        public TService GetService<TService>(bool newInstance) where TService : class, IService
        {
            return ServiceProvider.GetService<TService>(newInstance);
        }
	}
}
