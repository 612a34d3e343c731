namespace WeatherModule
{
    /// <summary>
    /// Reflection helpers used to move values between objects of different types.
    /// </summary>
    internal static class ReflectionUtils
    {
        private static readonly object[] EmptyObjects = new object[0];

        /// <summary>
        /// Copies every public property of src to the desc property with the same name. A property
        /// that desc lacks is skipped; a type mismatch or a missing setter makes SetValue throw.
        /// </summary>
        public static void DuckCopy(object src, object desc)
        {
            var pList = src.GetType().GetProperties();
            foreach (var pro1 in pList)
            {
                var pro2 = desc.GetType().GetProperty(pro1.Name);
                if (pro2 != null)
                {
                    pro2.SetValue(desc, pro1.GetValue(src, EmptyObjects), EmptyObjects);
                }
            }
        }
    }
}
