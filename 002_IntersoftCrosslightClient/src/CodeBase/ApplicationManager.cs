/*
 * Reflection helpers that find application types and check that core services are registered with
 * ServiceProvider. GetAppInitializer creates the first exported initializer type in a given
 * assembly. FindViewModelType searches the assembly of the registered IApplicationService
 * implementation. FindViewContextType searches the context's main assembly plus its extra exported
 * types, matching each view context to the target's view model type. IsIdentifierMatch then
 * filters that match by exclusions, navigation identifier and device kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Intersoft.Crosslight
{
    static class ApplicationManager
    {
        internal static IApplicationInitializer GetAppInitializer(Assembly assembly)
        {
            // Takes the first exported type assignable to the interface;
            // Activator.CreateInstance(Type) needs a public parameterless constructor on it.
            Type appInitType = assembly.GetExportedTypes().Where(o => typeof(IApplicationInitializer).IsAssignableFrom(o)).FirstOrDefault();

            if (appInitType != null)
                return Activator.CreateInstance(appInitType) as IApplicationInitializer;

            return null;
        }

        /// <summary>
        /// Checks run in order and throw on the first missing service, so only one missing service
        /// is reported per call.
        /// </summary>
        internal static void CheckRequiredServices()
        {
            if (ServiceProvider.GetService<IApplicationService>() == null)
                throw new Exception("IApplicationService implementation is required in order to run this application properly.");

            if (ServiceProvider.GetService<IViewService>() == null)
                throw new Exception("IViewService implementation is required in order to run this application properly.");

            if (ServiceProvider.GetService<INavigationService>() == null)
                throw new Exception("INavigationService implementation is required in order to run this application properly.");
        }

        internal static Type FindViewModelType(Type baseType, Type modelType)
        {
            var appService = ServiceProvider.GetService<IApplicationService>();

            // Candidates are the exported types of the assembly that holds the IApplicationService
            // implementation, filtered to those assignable to baseType.
            var types = appService.GetType().Assembly.GetExportedTypes().Where(o => baseType.IsAssignableFrom(o)).ToList();

            // Each candidate's base chain is walked, and the first candidate with a generic
            // ancestor whose first type argument is modelType wins. For example, a class deriving
            // from SomeBase<Customer> matches modelType Customer.
            if (modelType != null)
            {
                foreach (var type in types)
                {
                    var superType = type.BaseType;

                    while (superType != null)
                    {
                        if (superType.IsGenericType)
                        {
                            var genericParameters = superType.GetGenericArguments();
                            if (genericParameters.Length > 0)
                                if (genericParameters[0] == modelType)
                                    return type;
                        }

                        superType = superType.BaseType;
                    }
                }

                // With a modelType given and no match found, the result is null; it does not fall
                // back to the first candidate.
                return null;
            }

            // With no modelType, the first assignable type is returned, or null if there is none.
            return types.FirstOrDefault();
        }

        internal static Type FindViewContextType(NavigationTarget target, Type excludedType = null, bool ignoreDeviceKind = false)
        {
            // A single excluded type is wrapped in a one-element array; null stays null, which
            // means no exclusions.
            return FindViewContextType(target, excludedType != null ? new Type[] { excludedType } : null, ignoreDeviceKind);
        }

        internal static Type FindViewContextType(NavigationTarget target, Type[] excludedTypes, bool ignoreDeviceKind = false)
        {
            IApplicationContext context = ServiceProvider.GetService<IApplicationService>().GetContext();

            var types = context.MainAssembly.GetExportedTypes().Where(o => typeof(IViewContext).IsAssignableFrom(o)).ToList();

            // Extra types registered on the context are appended after the main assembly's types,
            // so main-assembly types are tried first.
            if (context.ExportedTypes != null)
                types.AddRange(context.ExportedTypes.Where(o => typeof(IViewContext).IsAssignableFrom(o)));

            foreach (var type in types)
            {
                var viewModelAttributes = type.GetCustomAttributes(typeof(ViewModelTypeAttribute), true);
                // A type that carries ViewModelTypeAttribute is matched only through that
                // attribute, and its generic base types are not examined.
                if (viewModelAttributes.Length > 0)
                {
                    var viewModelType = viewModelAttributes.OfType<ViewModelTypeAttribute>().FirstOrDefault().ViewModelType;

                    // A target with a null Type never matches, so the method returns null for it.
                    if (target.Type != null && viewModelType == target.Type && IsIdentifierMatch(type, target.Name, excludedTypes, ignoreDeviceKind))
                        return type;
                }

                else
                {
                    // Without the attribute, each generic ancestor in the base chain is checked
                    // for target.Type as its first type argument.
                    Type subType = type.BaseType;

                    while (subType != null)
                    {
                        if (subType.IsGenericType)
                        {
                            var genericParameters = subType.GetGenericArguments();

                            if (target.Type != null && genericParameters.Length > 0 && genericParameters[0] == target.Type)
                                if (IsIdentifierMatch(type, target.Name, excludedTypes, ignoreDeviceKind))
                                    return type;
                        }

                        subType = subType.BaseType;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Exclusions are checked first and cover subclasses, because IsAssignableFrom accepts
        /// derived types. With a RegisterNavigationAttribute, the identifier must equal targetName
        /// exactly (ordinal string comparison). The attribute's device kind must then be null, be
        /// ignored, or equal the current device's kind. Without the attribute, the type matches
        /// only an empty or null targetName. For example, an attributed type whose Identifier is
        /// "Detail" does not match a null targetName.
        /// </summary>
        static bool IsIdentifierMatch(Type type, string targetName, Type[] excludedTypes, bool ignoreDeviceKind)
        {
            RegisterNavigationAttribute attribute = null;

            var attributes = type.GetCustomAttributes(typeof(RegisterNavigationAttribute), true);

            if (excludedTypes != null)
            {
                foreach (var excludedType in excludedTypes)
                    if (excludedType.IsAssignableFrom(type))
                        return false;
            }

            if (attributes != null && attributes.Length > 0)
                attribute = attributes.OfType<RegisterNavigationAttribute>().FirstOrDefault();

            if (attribute != null)
            {
                Crosslight.DeviceKind? attributeDeviceKind = null;

                if (attribute.Identifier != targetName)
                    return false;

                attributeDeviceKind = attribute.DeviceKind;

                if (attributeDeviceKind == null || ignoreDeviceKind)
                    return true;

                return (attributeDeviceKind.Value == ServiceProvider.GetService<IApplicationService>().GetContext().Device.Kind);
            }

            else
            {
                if (string.IsNullOrEmpty(targetName))
                    return true;
                else
                    return false;
            }
        }
    }
}
