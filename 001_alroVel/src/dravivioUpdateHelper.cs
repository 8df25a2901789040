using System.Reflection;
using alroVel.Synchronization;

namespace alroVel
{
    public static class dravivioUpdateHelper
    {
        /// <summary>
        /// Copies each public property of source to the writable property of target with the same
        /// name and type, except those marked [dravivioSynchronizationMark(false)]; the others are
        /// left as they are.
        /// </summary>
        public static void UpdateFromObject(object target, object source)
        {
            foreach (PropertyInfo targetProperty in target.GetType().GetProperties())
            {
                PropertyInfo sourceProperty = source.GetType().GetProperty(targetProperty.Name);
                if (targetProperty.GetSetMethod() != null && sourceProperty != null && sourceProperty.CanRead
                    && sourceProperty.PropertyType == targetProperty.PropertyType
                    && targetProperty.GetCustomAttribute<dravivioSynchronizationMarkAttribute>()?.Synchronize != false)
                    targetProperty.SetValue(target, sourceProperty.GetValue(source));
            }
        }
    }
}
