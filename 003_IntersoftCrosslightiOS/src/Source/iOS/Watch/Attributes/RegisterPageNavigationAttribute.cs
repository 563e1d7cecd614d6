/*
 * Class-level attribute, allowed at most once per class, that carries a list of controller types
 * and optional navigation parameters. ControllerNames maps each type to its simple name, and it
 * recomputes this from Controllers on every read.
 */
using System;
using System.Linq;
using Intersoft.Crosslight;

namespace Intersoft.Crosslight.iOS.Watch
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class RegisterPageNavigationAttribute : Attribute
    {
        public RegisterPageNavigationAttribute(params Type[] controllerTypes)
        {
            Controllers = controllerTypes;
        }

        public RegisterPageNavigationAttribute(Type[] controllerTypes, object[] navigationParameters)
        {
            Controllers = controllerTypes;
            // Only this constructor sets Parameters, so the params constructor leaves it null.
            Parameters = navigationParameters;
        }

        public virtual Type[] Controllers { get; private set; }

        public virtual string[] ControllerNames
        {
            get
            {
                return Controllers.Select(o => o.Name).ToArray();
            }
        }

        public virtual object[] Parameters { get; private set; }
    }
}
