/*
 * Marks a class, at most once, with a nib name and an optional identifier; the two-argument
 * constructor sets the name through the one-argument constructor, then sets Id.
 */
using System;

namespace Intersoft.Crosslight.iOS
{
    [AttributeUsage (AttributeTargets.Class, AllowMultiple=false)]
    public class StoryboardAttribute : Attribute
    {
		public StoryboardAttribute (string nibName)
		{
			NibName = nibName;
		}
		
		public StoryboardAttribute (string nibName, string storyboardId) : this(nibName)
		{
			Id = storyboardId;
		}
		
		public string NibName { get; private set; }
		
		public string Id { get; set; }
    }
}
