using System;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.CurveEditor2
{
    public partial class PropertyWindow
    {
        /// <summary>
        /// Service provider given to the grid's inner view: services come from the grid's site,
        /// and the grid itself answers for PropertyGrid requests.
        /// </summary>
        private class MyServiceProvider : IServiceProvider
        {
            private readonly PropertyGrid m_grid;

            public MyServiceProvider(PropertyGrid grid)
            {
                m_grid = grid;
            }

            public object GetService(Type serviceType)
            {
                if (serviceType.IsInstanceOfType(m_grid))
                {
                    return m_grid;
                }
                return m_grid.Site == null ? null : m_grid.Site.GetService(serviceType);
            }
        }
    }
}
