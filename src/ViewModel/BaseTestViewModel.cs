/*
 * Shows a filtered view of the model's tests and leaves the filter rule to subclasses. The
 * constructor wires a CollectionViewSource over Model.Tests, routes each filter query to the
 * abstract OnFilter, and re-raises ItemCount whenever the view's contents change. The LostFocus
 * command clears the model's selection, and Dispose detaches both event handlers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using CalroVex.MercuryCommonTestService;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public abstract class BaseTestViewModel : ViewModel<ITestService>, IBaseTestViewModel
    {
        public BaseTestViewModel()
        {
            this.Tests = new CollectionViewSource();
            // The Filter handler is attached before Source is set, so the view built from Source
            // is filtered from the start. OnFilter can therefore run inside this constructor,
            // before a derived constructor body, and must not rely on state the subclass sets
            // there.
            this.Tests.Filter += this.FilterHandler;
            this.Tests.Source = this.Model.Tests;
            this.Tests.View.CollectionChanged += this.View_OnCollectionChanged;

            this.LostFocus = new StrongDelegateCommand<object>(this.OnLostFocus, this.CanLostFocus);
        }

        private void View_OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaisePropertyChanged("ItemCount");
        }

        protected override void Model_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Model_OnPropertyChanged(sender, e);
        }

        protected abstract bool OnFilter(ITest test);

        private void FilterHandler(object sender, FilterEventArgs e)
        {
            // Items that are not ITest leave Accepted at its default of true, so they stay
            // visible.
            if (e.Item is ITest test)
            {
                e.Accepted = this.OnFilter(test);
            }
        }

        private void OnLostFocus(object arg)
        {
            this.Model.UnselectAll();
        }

        private bool CanLostFocus(object arg)
        {
            return true;
        }

        public CollectionViewSource Tests { get; set; }

        public ICommand LostFocus { get; private set; }

        /// <summary>
        /// Counts the filtered view, not Model.Tests, by enumerating it on each read.
        /// </summary>
        public int ItemCount => this.Tests.View.Cast<ITest>().Count();

        public override void Dispose()
        {
            base.Dispose();
            if (this.Tests != null)
            {
                this.Tests.Filter -= this.FilterHandler;
                if (this.Tests.View != null)
                {
                    this.Tests.View.CollectionChanged -= this.View_OnCollectionChanged;
                }
            }
        }
    }
}
