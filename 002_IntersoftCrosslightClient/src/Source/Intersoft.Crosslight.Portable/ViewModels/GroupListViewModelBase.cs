using System.Collections;
using System.Collections.Generic;
using Intersoft.Crosslight.Input;
using System.Linq;
namespace Intersoft.Crosslight.ViewModels
{
	 /// <summary>
	/// Represents a base class for UI elements that present data with one level of data grouping.
	/// </summary>
	/// <typeparam name="TGroup">The type of group.</typeparam>
	/// <typeparam name="TItem">The type of the item.</typeparam>
	public class GroupListViewModelBase<TGroup, TItem> : ListViewModelBase<TItem>
		where TGroup : class, IEnumerable<TItem>
		where TItem : class
	{
		
		 /// <summary>
		/// Initializes a new instance of the <see cref="Intersoft.Crosslight.ViewModels.GroupListViewModelBase`2"/>.
		/// </summary>
		 public GroupListViewModelBase()
		{
			
		}
		 /// <summary>
		/// Initializes a new instance of the <see cref="Intersoft.Crosslight.ViewModels.GroupListViewModelBase`2"/> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		 public GroupListViewModelBase(IViewModel owner)
			: base(owner)
		{
			
		}
		 TGroup group;
		 /// <summary>
		/// Gets or sets the group associated with this view model.
		/// </summary>
		/// <value>The group.</value>
		 public TGroup Group
		{
			get
			{
				return group;
			}
			set
			{
				// Because TGroup is only constrained to class, this compares references, so
				// reassigning the same instance raises no notification and leaves Items as they
				// are.
				if(group!=value)
				{
					group = value;
					OnPropertyChanged("Group");
					OnGroupChanged(group);
					
				}
			}
		}
		 
		 /// <summary>
		/// Invoked when value of <see cref="P:Intersoft.Crosslight.ViewModels.GroupListViewModelBase`2.Group"/> property is changed.
		/// </summary>
		/// <param name="group">The new group.</param>
		 protected virtual void OnGroupChanged(TGroup group)
		{
			// Items receives a copy of the group's current contents, so later changes to the group
			// are not reflected; a null group sets Items to null.
			Items = Group != null ? Group.ToList() : null;
		}
	}
}
