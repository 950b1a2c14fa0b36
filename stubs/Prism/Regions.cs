// Stand-in for the outside MVVM library's region navigation (outside code, not served here),
// written from its callers in src/ (called members only): a plain region manager in which the
// requested view becomes the region's active view.
using System;
using System.Collections.Generic;

namespace Prism.Regions
{
    /// <summary>Named regions and navigation between views inside them.</summary>
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        /// <summary>Makes the view named <paramref name="source"/> the active view of the region.</summary>
        void RequestNavigate(string regionName, string source);
    }

    /// <summary>The regions of a region manager, by name.</summary>
    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
    }

    /// <summary>A place in which views are shown.</summary>
    public interface IRegion
    {
        string Name { get; }

        /// <summary>The views active now (at most one here).</summary>
        IEnumerable<object> ActiveViews { get; }
    }

    /// <summary>
    /// Region manager stand-in. A region comes into being when first named. Navigating to a view
    /// name makes that name the region's only active view (the views are the host's, not here).
    /// </summary>
    public class RegionManager : IRegionManager, IRegionCollection
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, Region> _regions = new Dictionary<string, Region>();

        public IRegionCollection Regions => this;

        public IRegion this[string regionName] => GetRegion(regionName);

        public void RequestNavigate(string regionName, string source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            lock (_lock)
            {
                GetRegion(regionName).Active = source;
            }
        }

        private Region GetRegion(string regionName)
        {
            lock (_lock)
            {
                if (!_regions.TryGetValue(regionName, out Region region))
                {
                    region = new Region(regionName, _lock);
                    _regions.Add(regionName, region);
                }
                return region;
            }
        }

        private sealed class Region : IRegion
        {
            private readonly object _lock;

            public Region(string name, object sync)
            {
                Name = name;
                _lock = sync;
            }

            public string Name { get; }

            public object Active { get; set; }

            public IEnumerable<object> ActiveViews
            {
                get
                {
                    lock (_lock)
                    {
                        return Active == null ? new object[0] : new[] { Active };
                    }
                }
            }
        }
    }
}
