// Stand-in for the maker's MVVM utility library (outside code, not available): view-model bases
// and change notification, written from their callers in src/ (called members only).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Threading;
using Unity;

namespace CalroVex.PrismUtility
{
    /// <summary>Marker of every view model.</summary>
    public interface IViewModel
    {
    }

    /// <summary>A view model over a model of type <typeparamref name="TM"/>.</summary>
    public interface IViewModel<TM> : IViewModel
    {
        TM Model { get; }
    }

    /// <summary>
    /// INotifyPropertyChanged with the raise helpers the view models and display records use.
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raises PropertyChanged for <paramref name="propertyName"/> (always).</summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores <paramref name="value"/> in <paramref name="field"/> and raises PropertyChanged
        /// with the name of the property in <paramref name="property"/>, when the value changed.
        /// </summary>
        protected void RaisePropertyChanged<T>(T value, ref T field, Expression<Func<T>> property)
        {
            SetProperty(ref field, value, PropertyName(property));
        }

        /// <summary>
        /// Stores <paramref name="value"/> in <paramref name="field"/> and raises PropertyChanged for
        /// <paramref name="propertyName"/> when the value changed. Returns whether it changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        private static string PropertyName<T>(Expression<Func<T>> property)
        {
            if (property?.Body is MemberExpression member)
            {
                return member.Member.Name;
            }
            throw new ArgumentException("Expected a property access such as () => Property.", nameof(property));
        }
    }

    /// <summary>
    /// View model over a model resolved from the shared container. The model's PropertyChanged is
    /// forwarded to <see cref="Model_OnPropertyChanged"/> until <see cref="Dispose"/>.
    /// </summary>
    public abstract class ViewModel<TM> : NotificationObject, IViewModel<TM>, IDisposable
        where TM : INotifyPropertyChanged
    {
        protected ViewModel()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            Model = Resolve<TM>();
            if (Model != null)
            {
                Model.PropertyChanged += Model_OnPropertyChanged;
            }
        }

        /// <summary>The model, resolved from the container at construction.</summary>
        public TM Model { get; }

        /// <summary>The dispatcher of the thread that built this view model.</summary>
        protected Dispatcher Dispatcher { get; }

        /// <summary>Resolves <typeparamref name="T"/> from the shared container.</summary>
        protected T Resolve<T>()
        {
            return ModuleContainer.Get().Resolve<T>();
        }

        /// <summary>Called for every PropertyChanged of the model; does nothing here.</summary>
        protected virtual void Model_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>Detaches from the model's PropertyChanged. Model itself stays readable.</summary>
        public virtual void Dispose()
        {
            if (Model != null)
            {
                Model.PropertyChanged -= Model_OnPropertyChanged;
            }
        }
    }
}
