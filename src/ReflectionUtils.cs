/*
 * Copies each public property value of src onto the same-named public property of desc and skips
 * names desc lacks; a type mismatch or a read-only target makes SetValue throw.
 */
namespace WeatherModule
{
    internal static class ReflectionUtils
    {
        private static readonly object[] EmptyObjects = new object[0];

        public static void DuckCopy(object src, object desc)
        {
            var srcProperties = src.GetType().GetProperties();
            foreach (var srcProperty in srcProperties)
            {
                var descProperty = desc.GetType().GetProperty(srcProperty.Name);
                if (descProperty != null)
                {
                    descProperty.SetValue(desc, srcProperty.GetValue(src, EmptyObjects), EmptyObjects);
                }
            }
        }
    }
}
