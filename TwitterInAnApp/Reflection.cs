using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Diagnostics;

namespace TwitterInAnApp
{
    /// <summary>
    /// Reflection utilities for querying objects for type support and setting
    /// and getting values by property name.
    /// </summary>
    public static class Reflection
    {
        #region ObjectAccess
        /// <summary>
        /// Allows retrieval of properties of child objects via . syntax:
        /// Customer.Entity.Company
        /// </summary>
        /// <param name="objectInstance"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">objectInstance is null.</exception>
        public static object GetPropertyValue(string propertyName, object objectInstance)
        {
            MemberInfo valueProperty = null;
            object memberInstance = null;
            bool isFirst = false;

            List<string> objectProps = propertyName.Split('.').ToList();
            List<MemberInfo> members = objectInstance.GetType().GetMembers()
                .Where(member => member.MemberType == MemberTypes.Property || member.MemberType == MemberTypes.Field).ToList();
            foreach (string propertyNameItem in objectProps)
            {
                // *** if we have a previous valueProperty and additional child objects (meaning it's an expansion property)
                MemberInfo valueMember = members.FirstOrDefault(member => member.Name.ToLower() == propertyNameItem.ToLower());
                if (valueMember != null)
                {
                    if (!isFirst)
                    {
                        memberInstance = objectInstance;
                    }
                    isFirst = true;

                    valueProperty = valueMember;
                    if (memberInstance != null)
                    {
                        memberInstance = GetPropertyValue(valueProperty, memberInstance);
                        if (valueMember.GetType().IsClass)
                        {
                            if (valueMember is FieldInfo)
                            {
                                members = ((FieldInfo)valueMember).FieldType.GetMembers()
                                    .Where(member => member.MemberType == MemberTypes.Property || member.MemberType == MemberTypes.Field).ToList();
                            }
                            else
                            {
                                members = ((PropertyInfo)valueMember).PropertyType.GetMembers()
                                    .Where(member => member.MemberType == MemberTypes.Property || member.MemberType == MemberTypes.Field).ToList();
                            }
                        }
                    }
                }
            }

            return memberInstance;
        }

        /// <summary>
        /// returns the value of a member
        /// </summary>
        /// <param name="valueProperty"></param>
        /// <param name="objectInstance"></param>
        /// <returns></returns>
        public static object GetPropertyValue(MemberInfo valueProperty, object objectInstance)
        {
            object result = null;
            if (objectInstance != null)
            {
                if (valueProperty is FieldInfo)
                {
                    result = ((FieldInfo)valueProperty).GetValue(objectInstance);
                }
                else
                {
                    if (valueProperty is PropertyInfo)
                    {
                        result = ((PropertyInfo)valueProperty).GetValue(objectInstance, null);
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Sets a fieldInfo object on an instance to a specific value provided
        /// </summary>
        /// <param name="objectInstance">Instance of the object to reference the property on.</param>
        /// <param name="propertyMember">FieldInfo object describing the member to set the value for. This fields.</param>
        /// <param name="propertyValue">Value to set. If types don't match we'll attempt a cast.</param>
        /// <returns></returns>
        public static bool SetPropertyValue(object objectInstance, MemberInfo propertyMember, object propertyValue)
        {
            bool result = true;
            try
            {
                if (propertyMember is FieldInfo)
                {
                    FieldInfo fi = propertyMember as FieldInfo;

                    if (fi.FieldType.IsEnum)
                    {
                        fi.SetValue(objectInstance, propertyValue);
                    }
                    else
                    {
                        fi.SetValue(objectInstance, propertyValue);
                    }
                }
                else if (propertyMember is PropertyInfo)
                {
                    PropertyInfo pi = propertyMember as PropertyInfo;
                    if (pi.CanWrite)
                    {
                        if (pi.PropertyType.IsEnum)
                        {
                            try
                            {
                                // try just setting the value
                                pi.SetValue(objectInstance, propertyValue, null);
                            }
                            catch (Exception)
                            {
                                // otherwise set it by parsing the string
                                pi.SetValue(objectInstance, Enum.Parse(pi.PropertyType, propertyValue.ToString()), null);
                            }
                        }
                        else
                        {
                            object oNewValue = NullableSafeChangeType(propertyValue, propertyMember);
                            pi.SetValue(objectInstance, oNewValue, null);
                        }
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Sets a property on an instance to the value provided.
        /// Fairly complete evaluation of types and property types
        ///  and does type conversion.
        /// This version assumes type in custom (i.e. not native ADO.NET)
        /// and  uses MethodInfo to set data..
        /// </summary>
        /// <param name="propertyName">Name of the property. Dot syntax.</param>
        /// <param name="objectInstance">Instance of the object to reference the property on.</param>
        /// <param name="value">Value to set. If types don't match we'll attempt a cast.</param>
        /// <returns></returns>
        public static bool SetPropertyValue(string propertyName, object objectInstance, object value)
        {
            MemberInfo valueProperty = null;
            object propertyInstance = null;
            object ownerInstance = objectInstance;
            bool isFirst = false;
            bool result = false;

            List<string> objectProps = propertyName.Split('.').ToList();
            List<MemberInfo> members = objectInstance.GetType().GetMembers()
                .Where(member => member.MemberType == MemberTypes.Property || member.MemberType == MemberTypes.Field).ToList();
            foreach (string propertyNameItem in objectProps)
            {
                MemberInfo valueMember = members.FirstOrDefault(member => member.Name.ToLower() == propertyNameItem.ToLower());
                if (valueMember != null)
                {
                    // *** set the value as we traverse the chain
                    if (!isFirst)
                    {
                        propertyInstance = objectInstance;
                    }

                    isFirst = true;

                    valueProperty = valueMember;
                    if (propertyInstance != null)
                    {
                        ownerInstance = propertyInstance;
                        propertyInstance = GetPropertyValue(valueProperty, propertyInstance);
                        if (valueMember.GetType().IsClass)
                        {
                            if (propertyInstance == null)
                            {
                                Type valueMemberType = valueMember is FieldInfo ? ((FieldInfo)valueMember).FieldType : ((PropertyInfo)valueMember).PropertyType;
                                if (valueMemberType.GetConstructor(Type.EmptyTypes) != null)
                                {
                                    propertyInstance = Activator.CreateInstance(valueMemberType);
                                    SetPropertyValue(ownerInstance, valueMember, propertyInstance);
                                }
                            }

                            if (valueMember is FieldInfo)
                            {
                                members = ((FieldInfo)valueMember).FieldType.GetMembers()
                                    .Where(member => member.MemberType == MemberTypes.Property || member.MemberType == MemberTypes.Field).ToList();
                            }
                            else
                            {
                                members = ((PropertyInfo)valueMember).PropertyType.GetMembers()
                                    .Where(member => member.MemberType == MemberTypes.Property || member.MemberType == MemberTypes.Field).ToList();
                            }
                        }
                    }
                }
            }
            if (valueProperty != null)
            {
                result = SetPropertyValue(ownerInstance, valueProperty, value);
            }

            return result;
        }

        /// <summary>
        /// Retrieve the default value of a type
        /// </summary>
        /// <param name="type">i.e. typeof(intField.FieldType)</param>
        /// <returns></returns>
        private static object GetDefault(Type type)
        {
            object returnValue = null;

            var isNullable = false;
            if (type.IsGenericType)
            {
                isNullable = type.GetGenericTypeDefinition() == typeof(Nullable<>);
            }

            if (type.IsValueType && !isNullable)
            {
                returnValue = Activator.CreateInstance(type);
            }
            else if (!isNullable)
            {
                if (type == typeof(bool))
                    returnValue = false;
                else if (type == typeof(string))
                    returnValue = string.Empty;
                else if (type == typeof(Nullable<DateTime>))
                    returnValue = null;
                else
                    returnValue = null;
            }
            return returnValue;
        }

        /// <summary>
        /// Sets native Nullable types but also works for custom types as well
        /// requires late binding for the passed in value
        /// </summary>
        /// <param name="value">Value to set as the current type value</param>
        /// <param name="member">FieldInfo or PropertyInfo that holds type information for value being set</param>
        /// <param name="ignoreFailedValues">Optional - Set to true to ignore any conversion errors and silently set the default value for the field/property</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static object NullableSafeChangeType(object value, MemberInfo member, bool ignoreFailedValues = false)
        {
            Type memberType = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;

            Type type = Nullable.GetUnderlyingType(memberType) ?? memberType;

            object returnValue = null;

            try
            {
                try
                {
                    if (value == null)
                    {
                        returnValue = GetDefault(memberType);
                    }
                    else
                    {
                        returnValue = Convert.ChangeType(value, memberType);
                    }
                }
                catch (Exception)
                {
                    returnValue = value == null ? GetDefault(memberType) : Convert.ChangeType(value.ToString(), memberType);
                }
            }
            catch (Exception)
            {
                try
                {
                    returnValue = value == null ? GetDefault(type) : Convert.ChangeType(value, type);
                }
                catch (Exception)
                {
                    try
                    {
                        returnValue = value == null ? GetDefault(memberType) : Convert.ChangeType(value.ToString(), memberType);
                    }
                    catch (Exception)
                    {
                        if (value != null && string.IsNullOrEmpty(value.ToString()) == false && ignoreFailedValues == false)
                            throw;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Sets native Nullable types but also works for custom types as well
        /// requires late binding for the passed in value
        /// </summary>
        /// <param name="value">Value to set as the current type value</param>
        /// <param name="type">Type that holds type information for value being set</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static object NullableSafeChangeType(object value, Type type)
        {
            Type underlyingType = Nullable.GetUnderlyingType(type) ?? type;

            object returnValue = null;

            try
            {
                if (value == null)
                {
                    returnValue = GetDefault(underlyingType);
                }
                else
                {
                    returnValue = Convert.ChangeType(value, underlyingType);
                }
            }
            catch (Exception)
            {
                try
                {
                    returnValue = value == null ? GetDefault(underlyingType) : Convert.ChangeType(value.ToString(), underlyingType);
                }
                catch (Exception)
                {
                }
            }
            return returnValue;
        }


        /// <summary>
        /// Retrieves a list value by 0 based index using reflection
        /// </summary>
        /// <param name="index"></param>
        /// <param name="enumerable"></param>
        /// <returns></returns>
        public static object GetElementAt(int index, IEnumerable enumerable)
        {
            IEnumerator enumerator = enumerable.GetEnumerator();
            int curIndex = -1;
            object returnValue = null;
            do
            {
                curIndex++;
                if (enumerator.MoveNext())
                {
                    if (curIndex == index)
                        returnValue = enumerator.Current;
                }
            } while (curIndex < index);

            return returnValue;
        }

        public static object CreateListOfType(Type typeofList)
        {
            Type listType = typeof(List<>);
            Type[] typeArgs = { typeofList };
            Type toCreate = listType.MakeGenericType(typeArgs);

            object result = Activator.CreateInstance(toCreate);
            return result;
        }
        #endregion

        #region TypeInfoCode

        /// <summary>
        /// Returns a PropertyInfo from a type that includes a complex .type nameSpace
        /// lookup. Example: GetProperty(typeof(Customer),"Company.Name");
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="fullyQualifiedPropertyName"></param>
        /// <returns></returns>
        public static MemberInfo GetProperty(Type objectType, string fullyQualifiedPropertyName)
        {
            object associatedObject = null;
            return GetProperty(objectType, fullyQualifiedPropertyName, ref associatedObject);
        }

        /// <summary>
        /// Returns a PropertyInfo from a type that includes a complex .type nameSpace
        /// lookup. Example: GetProperty(typeof(Customer),"Company.Name");
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="fullyQualifiedPropertyName"></param>
        /// <returns></returns>
        public static MemberInfo GetProperty(Type objectType, string fullyQualifiedPropertyName, ref object associatedObject)
        {
            MemberInfo invokeProperty = null;
            string[] Members = fullyQualifiedPropertyName.Split('.');

            foreach (string propertyName in Members)
            {
                MemberInfo pi = objectType.GetMembers().FirstOrDefault(member => member.Name.ToLower() == propertyName.ToLower());

                if (pi != null)
                {
                    if (pi is FieldInfo)
                    {
                        objectType = ((FieldInfo)pi).FieldType;
                    }
                    else if (pi is PropertyInfo)
                    {
                        objectType = ((PropertyInfo)pi).PropertyType;
                    }
                    if (objectType.IsClass)
                    {
                        associatedObject = GetPropertyValue(pi, associatedObject);
                    }
                    invokeProperty = pi;
                }
            }

            return invokeProperty;
        }

        /// <summary>
        /// Retrieves a MethodInfo object off a Type for matching type, method name and method signature.
        /// </summary>
        /// <param name="sourceType">Type of the object hosting the method.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="parameterNames">Array of parameter names used for matching methods</param>
        /// <returns>Matching MethodInfo item.</returns>
        public static MethodInfo GetMethod(Type sourceType, string methodName, params string[] parameterNames)
        {
            int parmNamesLength = parameterNames.Length;
            int matchCount = 0;

            MethodInfo result = null;

            foreach (MethodInfo method in sourceType.GetMethods())
            {
                if (method.Name.ToLower() == methodName.ToLower())
                {
                    int parmCount = method.GetParameters().Count();

                    if (parmNamesLength == parmCount)
                    {
                        matchCount = 0;

                        foreach (ParameterInfo parmInfo in method.GetParameters())
                        {
                            if (parameterNames.Count(param => param.ToLower() == parmInfo.Name.ToLower()) > 0)
                            {
                                matchCount++;
                            }
                        }

                        if (matchCount == parmNamesLength)
                        {
                            result = method;
                        }
                    }

                    if (result != null)
                    {
                        break;  // exit outer
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Return an expres tree based item that we can pass to LINQ to SQL
        /// that matches a given property value for a given source type.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <returns>Predicate result you can cast to the matching type as object</returns>        
        public static object CreatePredicate(Type sourceType, string propertyName, object propertyValue)
        {
            // *** Expression based constructor

            // *** We have to create an input parm: x
            ParameterExpression xParameter = Expression.Parameter(sourceType, "x");

            // *** then get it's type
            MemberExpression pInfo = Expression.Property(xParameter, propertyName);

            // *** Take the property value and create an Expression Constant typed
            UnaryExpression valueExpression = Expression.Convert(Expression.Constant(propertyValue), pInfo.Type);

            // *** Create an Expression that compares the property with the value
            BinaryExpression equalsExpression = Expression.Equal(Expression.Property(xParameter, propertyName),
                                                                 valueExpression);

            // **** Now create a generic Lambda expression from that
            Type funcType = typeof(Func<,>).MakeGenericType(sourceType, typeof(bool));
            return Expression.Lambda(funcType, equalsExpression, xParameter);
        }

        /// <summary>
        /// Returns a list of all the properties and fields in a type
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public static List<MemberInfo> GetProperties(Type objectType)
        {
            return objectType.GetMembers()
                .Where(member => member.MemberType == MemberTypes.Property || member.MemberType == MemberTypes.Field).ToList();
        }

        /// <summary>
        /// Determines if a property or field has a specific custom attribute
        /// </summary>
        /// <param name="attributeType">Type of the attribute. Ex: typeof(DescriptionAttribute)</param>
        /// <param name="member">FieldInfo or PropertyInfo member to check</param>
        /// <returns>true or falsel</returns>
        public static bool HasAttributeType(Type attributeType, MemberInfo member)
        {
            object[] atAll = member.GetCustomAttributes(attributeType, false);
            return atAll.Length > 0;
        }

        /// <summary>
        /// Determines if a type has a specific custom attribute tag somewhere
        /// </summary>
        /// <param name="attributeType">Type of the attribute. Ex: typeof(DescriptionAttribute)</param>
        /// <param name="objectType">Type of the object to check</param>
        /// <returns></returns>
        public static bool HasAttributeType(Type attributeType, Type objectType)
        {
            bool result = false;

            // Check the Class level Attributes
            var attributes = objectType.GetCustomAttributes(attributeType, true);
            if (attributes.Length > 0)
                return true;


            // Check the properties and field level attributes
            foreach (var member in objectType.GetMembers())
            {
                if (member.MemberType == MemberTypes.Property || member.MemberType == MemberTypes.Field)
                {
                    var atAll = member.GetCustomAttributes(attributeType, false);
                    if (atAll.Length > 0)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Returns a list of properties and fields that carry a given attribute type.
        /// </summary>
        /// <param name="objectType">The entity type to evaluate.</param>
        /// <param name="AttributeType">Type of the attribute to look for.</param>
        /// <returns>List of MemberInfo</returns>  
        public static List<MemberInfo> GetPropertiesWithMatchingAttribute(Type objectType, Type AttributeType)
        {
            List<MemberInfo> memberList = new List<MemberInfo>();

            MemberInfo[] members = objectType.GetMembers();
            foreach (MemberInfo property in members.Where(property => property.MemberType == MemberTypes.Property || property.MemberType == MemberTypes.Field))
            {
                object[] tags;
                tags = property.GetCustomAttributes(AttributeType, false);
                if (tags.Length > 0)
                {
                    memberList.Add(property);
                }
            }

            return memberList;
        }

        /// <summary>
        /// Return a list of properties and fields that are missing the specific attribute on the type.
        /// </summary>
        /// <param name="AttributeType"></param>
        /// <param name="objectType"></param>
        /// <returns>List of MemberInfo</returns>
        public static List<MemberInfo> GetPropertiesWithoutMatchingAttribute(Type objectType, Type AttributeType)
        {
            List<MemberInfo> memberList = new List<MemberInfo>();
            MemberInfo[] members;
            if (objectType != null)
            {
                members = objectType.GetMembers();
                foreach (MemberInfo property in members.Where(property => property.MemberType == MemberTypes.Property || property.MemberType == MemberTypes.Field))
                {
                    object[] tags;
                    tags = property.GetCustomAttributes(AttributeType, false);
                    if (tags.Length == 0)
                    {
                        memberList.Add(property);
                    }
                }
            }

            return memberList;

        }

        /// <summary>
        /// Overloaded method that returns a custom attribute class for an object's Type or Property.
        /// 
        /// Looks for a custom attribute on the type first and then if no attribute is found
        /// on the type level, looks through properties looking for the attribute
        /// and returns the first match.
        /// </summary>
        /// <typeparam name="T">Type of the Attribute you want to retrieve.</typeparam>
        /// <param name="objectInstance">The object you want to retrieve the attribute object for.</param>
        /// <returns>instance of the attribute or null if no custom attribute exists</returns>
        public static T GetAttributeInstance<T>(object objectInstance)
        {
            T result;
            result = default(T);

            // check for type level attributes first
            T[] tags = objectInstance.GetType().GetCustomAttributes(typeof(T), false) as T[];
            if (tags.Length > 0)
            {
                result = tags[tags.GetLowerBound(0)];
            }
            else
            {
                // Check the properties and field level attributes
                foreach (var member in objectInstance.GetType().GetMembers())
                {
                    tags = member.GetCustomAttributes(typeof(T), false) as T[];
                    if (tags.Length > 0)
                    {
                        result = tags[tags.GetLowerBound(0)];
                        break;
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Overloaded method that returns a custom attribute class for an a member.
        /// </summary>
        /// <typeparam name="T">Type of the Attribute you want to retrieve.</typeparam>
        /// <param name="member">member you want to retrieve the attribute object for.</param>
        /// <returns>instance of the attribute or null if no custom attribute exists</returns>
        public static T GetAttributeInstance<T>(MemberInfo member)
        {
            T result;
            result = default(T);

            T[] tags = member.GetCustomAttributes(typeof(T), false) as T[];
            if (tags.Length > 0)
            {
                result = tags[tags.GetLowerBound(0)];
            }

            return result;

        }

        /// <summary>
        /// Returns a list of type level AND properties attributes of a specific type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public static List<T> GetAttributeInstances<T>(Type objectType) where T : class
        {
            List<T> items = new List<T>();

            // check for type level attributes first
            T[] tags = objectType.GetCustomAttributes(typeof(T), false) as T[];
            if (tags != null)
            {
                items.AddRange(tags);
            }

            // Check the properties and field level attributes
            foreach (var member in objectType.GetMembers().Where(property => property.MemberType == MemberTypes.Property || property.MemberType == MemberTypes.Field))
            {
                tags = member.GetCustomAttributes(typeof(T), false) as T[];

                if (tags != null)
                {
                    items.AddRange(tags);
                }
            }

            return items;
        }

        /// <summary>
        /// Returns a Property/Field of a specific attribute type in an object and doing 
        /// a match for an attribute instance - for example, a DescriptionAttribute that is 
        /// set to a value. Can also be used to specify a non-standard childMember to check
        /// against for the attribute.  For example, you can find a Property/Field using a
        /// DescriptionAttribute with a Name="PhoneNumber".
        /// </summary>
        /// <param name="objectType">The entity type to inspect for the given Attribute type.</param>
        /// <param name="attributeInstance">An instance of the attribute with properties set to specific values to match in the Attribute</param>
        /// <param name="propertyToCompare">Property of the attribute to compare.</param>
        /// <returns>PropertyInfo or null</returns>
        public static MemberInfo GetPropertyWithMatchingAttribute(Type objectType, System.Attribute attributeInstance, string propertyToCompare)
        {
            MemberInfo matchingProperty = null;
            MemberInfo[] propInfo = objectType.GetMembers();
            foreach (MemberInfo member in propInfo)
            {
                if (member.MemberType == MemberTypes.Property || member.MemberType == MemberTypes.Field)
                {
                    var attributes = member.GetCustomAttributes(attributeInstance.GetType(), false);
                    if (attributes.Length > 0)
                    {
                        if (GetPropertyValue(propertyToCompare, attributes.GetValue(0)).Equals(GetPropertyValue(propertyToCompare, attributeInstance)))
                        {
                            matchingProperty = member;
                            break;
                        }
                    }
                }
            }
            return matchingProperty;
        }
        #endregion

        #region CreatingNewObjects

        /// <summary>
        /// Create a new instance of an object of type T
        /// </summary>
        /// <typeparam name="T">The object type to create. The type must have a public parameterless constructor (also called a default constructor).</typeparam>
        /// <returns>An instance of the type. </returns>
        public static T CreateNewObjectInstance<T>() where T : new()
        {
            T result;
            result = default(T);
            if (result != null)
            {
                result = default(T);
                return result;
            }
            else
                result = new T();
            return result;
        }

        /// <summary>
        /// Create a new instance of a specific Type
        /// </summary>
        /// <param name="instanceType"></param>
        /// <returns></returns>
        public static object CreateNewObjectInstance(Type instanceType)
        {
            return Activator.CreateInstance(instanceType);
        }

        /// <summary>
        /// Create a new instance of a specific type and pass it any number of arguments
        /// </summary>
        /// <param name="instanceType"></param>
        /// <param name="args">
        /// Array of arguments to pass to the constructor. If no arguments
        /// are required pass an empty object array ( new object [] {} )
        /// </param>
        /// <returns></returns>
        public static object CreateNewObjectInstance(Type instanceType, params object[] args)
        {
            return Activator.CreateInstance(instanceType, args);
        }

        /// <summary>
        /// populate properties with basic default values that make it easier to 
        /// bind data to in the UI.
        /// </summary>
        /// <param name="itemInstance">new Item instance to populate</param>
        public static void PopulateObjectWithDefaults(object itemInstance)
        {
            Type itemType = itemInstance.GetType();

            foreach (MemberInfo member in itemType.GetMembers().Where(item => item.MemberType == MemberTypes.Field || item.MemberType == MemberTypes.Property))
            {
                Type memberType = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;

                Type type = Nullable.GetUnderlyingType(memberType) ?? memberType;

                SetPropertyValue(itemInstance, member, Reflection.GetDefault(type));
            }
        }
        #endregion

        /// <summary>
        /// Retrieves a list of items based on comparing two enumerable lists. Returns
        /// a list of the items missing from one list that exist in another.
        /// </summary>
        /// <param name="originalSource"></param>
        /// <param name="newSource"></param>
        /// <returns></returns>
        public static List<EnumerableDifference> GetListDifferences(IEnumerable originalSource, IEnumerable newSource)
        {
            List<EnumerableDifference> list = new List<EnumerableDifference>();

            if (originalSource != null && newSource != null)
            {
                foreach (var item in newSource)
                {
                    bool foundItem = false;
                    object newItem = item;

                    foreach (var originalItem in originalSource)
                    {
                        if (originalItem.Equals(newItem))
                        {
                            foundItem = true;
                            break;
                        }
                    }
                    if (!foundItem)
                        list.Add(new EnumerableDifference { Reason = EnumerableDifferenceReason.Added, SourceItem = newItem });
                }

                foreach (var item in originalSource)
                {
                    bool foundItem = false;
                    object originalItem = item;
                    foreach (var newItem in newSource)
                    {
                        if (newItem.Equals(originalItem))
                        {
                            foundItem = true;
                            break;
                        }
                    }
                    if (!foundItem)
                        list.Add(new EnumerableDifference { Reason = EnumerableDifferenceReason.Removed, SourceItem = originalItem });
                }

            }

            return list;
        }

        public enum EnumerableDifferenceReason
        {
            Added,
            Removed
        }
        /// <summary>
        /// Object that holds difference information for two Enumerable Lists
        /// </summary>
        public class EnumerableDifference
        {
            public object SourceItem { get; set; }
            public EnumerableDifferenceReason Reason { get; set; }
        }

        /// <summary>
        /// Retrieves a MethodInfo object from an instance
        /// </summary>
        /// <param name="ReferenceInstance"></param>
        /// <param name="MethodName"></param>
        /// <returns></returns>
        public static MethodInfo GetMethodByName(object ReferenceInstance, string MethodName)
        {
            Type sourceType = ReferenceInstance.GetType();
            return sourceType.GetMethod(MethodName);
        }

        #region DynamicType structures
        /// <summary>
        /// Creates a new type at runtime with properties provided
        /// </summary>
        /// <param name="propertyList"></param>
        /// <returns></returns>
        public static Type CreateNewType(List<TypeBuiltProperty> propertyList)
        {

            TypeBuilder tb = GetTypeBuilder();
            ConstructorBuilder constructor = tb.DefineDefaultConstructor(MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.RTSpecialName);

            // create property for each item passed in
            foreach (TypeBuiltProperty item in propertyList)
            {
                CreateProperty(tb, item.PropertyName, item.PropertyType);
            }

            Type objectType = tb.CreateType();
            return objectType;
        }

        /// <summary>
        /// Returns a TypeBuilder instance from current .NET AppDomain
        /// </summary>
        /// <returns></returns>
        private static TypeBuilder GetTypeBuilder()
        {
            var typeSignature = "MyDynamicType";
            var an = new AssemblyName(typeSignature);
            AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(an, AssemblyBuilderAccess.Run);
            var moduleBuilder = assemblyBuilder.DefineDynamicModule("MainModule");
            TypeBuilder tb = moduleBuilder.DefineType(typeSignature,
                                TypeAttributes.Public |
                                TypeAttributes.AutoClass |
                                TypeAttributes.BeforeFieldInit,
                                null);
            return tb;
        }

        /// <summary>
        /// Builds a quick-n-dirty type property with a private backing field
        /// </summary>
        /// <param name="tb"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyType"></param>
        private static void CreateProperty(TypeBuilder tb, string propertyName, Type propertyType)
        {
            FieldBuilder fieldBuilder = tb.DefineField("_" + propertyName, propertyType, FieldAttributes.Private);

            PropertyBuilder propertyBuilder = tb.DefineProperty(propertyName, PropertyAttributes.HasDefault, propertyType, null);

            MethodBuilder getPropMethodBuilder = tb.DefineMethod("get_" + propertyName,
                MethodAttributes.Public |
                MethodAttributes.SpecialName |
                MethodAttributes.HideBySig,
                propertyType, Type.EmptyTypes);

            ILGenerator getIl = getPropMethodBuilder.GetILGenerator();

            getIl.Emit(OpCodes.Ldarg_0);

            getIl.Emit(OpCodes.Ldfld, fieldBuilder);
            getIl.Emit(OpCodes.Ret);


            MethodBuilder setPropMethodBuilder = tb.DefineMethod("set_" + propertyName,
                MethodAttributes.Public |
                MethodAttributes.SpecialName |
                MethodAttributes.HideBySig,
                null, new Type[] { propertyType });


            ILGenerator setIl = setPropMethodBuilder.GetILGenerator();
            Label modifyProperty = setIl.DefineLabel();
            Label exitSet = setIl.DefineLabel();

            setIl.MarkLabel(modifyProperty);
            setIl.Emit(OpCodes.Ldarg_0);
            setIl.Emit(OpCodes.Ldarg_1);
            setIl.Emit(OpCodes.Stfld, fieldBuilder);

            setIl.Emit(OpCodes.Nop);
            setIl.MarkLabel(exitSet);
            setIl.Emit(OpCodes.Ret);


            propertyBuilder.SetGetMethod(getPropMethodBuilder);
            propertyBuilder.SetSetMethod(setPropMethodBuilder);

        }
        #endregion

        /// <summary>
        /// Returns the first property or field of a type that carries the given attribute type
        /// </summary>
        /// <param name="attributeType"></param>
        /// <param name="objectType"></param>
        /// <returns>MemberInfo or null</returns>
        public static MemberInfo GetPropertyWithMatchingAttribute(Type attributeType, Type objectType)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            IEnumerable<MemberInfo> matches = objectType.GetMembers()
                .Where(item => (item.MemberType == MemberTypes.Field || item.MemberType == MemberTypes.Property) &&
                               item.GetCustomAttributes(attributeType, true).Length > 0);
            if (matches.Any())
            {
                members = matches.ToList();
            }
            return members.FirstOrDefault();
        }

        /// <summary>
        /// Determines if an object is a class whose base type is, or that is assignable to, the matching type
        /// </summary>
        /// <param name="dataObject"></param>
        /// <param name="matchingType"></param>
        /// <returns></returns>
        public static bool IsClassOfType(object dataObject, Type matchingType)
        {
            bool result = false;
            Type dataType = dataObject.GetType();
            if (dataType.IsClass)
            {
                result = (dataType.BaseType != null && dataType.BaseType == matchingType) || matchingType.IsAssignableFrom(dataType);
            }
            return result;
        }

        /// <summary>
        /// Sets every property or field marked with a DefaultValue attribute to that value
        /// </summary>
        /// <param name="objectInstance"></param>
        public static void SetupObjectInstanceDefaults(object objectInstance)
        {
            foreach (MemberInfo member in objectInstance.GetType().GetMembers().Where(property => property.MemberType == MemberTypes.Property || property.MemberType == MemberTypes.Field))
            {
                if (HasAttributeType(typeof(DefaultValue), member))
                {
                    DefaultValue defaultValue = GetAttributeInstance<DefaultValue>(member);
                    if (defaultValue != null)
                    {
                        SetPropertyValue(objectInstance, member, defaultValue.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Default value applied to a property or field by SetupObjectInstanceDefaults
        /// </summary>
        [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
        public class DefaultValue : Attribute
        {
            public DefaultValue(object value)
            {
                Value = value;
            }

            public object Value { get; set; }
        }

        /// <summary>
        /// Name and type of a property to create on a dynamic type
        /// </summary>
        public class TypeBuiltProperty
        {
            public string PropertyName { get; set; }
            public Type PropertyType { get; set; }
        }
    }
}
