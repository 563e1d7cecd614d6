/*
 * Describes a master-detail view controller: the controller types it expects, the live master and
 * detail instances, and operations to replace the detail and synchronize the selection. It also
 * acts as a view context that carries a view model.
 */
using System;
using Foundation;
using UIKit;
using Intersoft.Crosslight.Forms;

namespace Intersoft.Crosslight.iOS
{
    public interface IMasterDetailViewController : IViewContext, ISupportViewModel
    {
        Type MasterViewControllerType { get; }
        Type DetailViewControllerType { get; }

        UIViewController MasterViewController { get; }
        UIViewController DetailViewController { get; }
        string MasterButtonDisplayMemberPath { get; }
        bool CloseDetailOnBackNavigation { get; }

        bool IsDetailViewControllerOfType(Type detailViewControllerType);
        bool IsMasterViewControllerOfType(Type masterViewControllerType);

        void SetDetailViewController(UIViewController targetViewController, bool animated);

        void SynchronizeSelection(bool animated);
    }
}
