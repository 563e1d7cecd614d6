/*
 * Defines the iOS application service, which hands its application context to
 * ApplicationServiceBase and leaves the start and stop hooks empty.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS.Services
{
    public class ApplicationService : ApplicationServiceBase
    {
          #region Constructors

        public ApplicationService(IApplicationContext context) : base(context)
        {
        }
        #endregion
        #region Methods

        protected override void OnStart(StartParameter parameter)
        {
        }

        protected override void OnStop()
        {
        }

        #endregion
    }
}
