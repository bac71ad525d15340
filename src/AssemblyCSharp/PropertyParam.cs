/*
 * A property parameter that holds either an int or a prefab reference, with the kind set by the
 * constructor and kept in ParamType, plus a validity flag. IsEqual compares the kind first and
 * then the held value, and Transfer moves the kind and then the value through an Archive, marking
 * the parameter invalid when a read fails.
 */
using UnityEngine;

namespace AssemblyCSharp
{
public struct PropertyParam
{
    /// <summary>
    /// All fields are zeroed here, so IsValid is false and ToString gives "Invalid".
    /// </summary>
    public static PropertyParam Default = new PropertyParam();

    /// <summary>
    /// Int parameters return their int, and every other kind returns the prefab's PropertyKey.
    /// </summary>
    public int Key
    {
        get { 
            if (ParamType == PropertyDefinition.ParamType.Int)
                return Int; 
            return Prefab.PropertyKey; 
        }
    }

    public PropertyKeyComponent Prefab
    {
        get { return m_value.Prefab;}
    }

    public int Int
    {
        get { return m_value.Int; }
    }

    public PropertyDefinition.ParamType ParamType
    {
        get { return m_paramType; }
    }

    public bool IsValid
    {
        get { return m_isValid; }
    }

    private struct Value
    {
        public PropertyKeyComponent Prefab;
        public int Int;
    }

    public PropertyParam(PropertyKeyComponent prefabValue)
    {
        m_isValid = true;
        m_value.Int = 0;
        m_value.Prefab = prefabValue;
        m_paramType = PropertyDefinition.ParamType.Prefab;
    }

    public PropertyParam(int intValue)
    {
        m_isValid = true;
        m_value.Prefab = null;
        m_value.Int = intValue;
        m_paramType = PropertyDefinition.ParamType.Int;
    }

    public override string ToString()
    {
        if (!m_isValid)
            return "Invalid";

        if (ParamType == PropertyDefinition.ParamType.Int)
            return m_value.Int.ToString();
        return m_value.Prefab.ToString();
    }

    /// <summary>
    /// Validity is not compared, and a kind other than Int or Prefab returns false even against
    /// itself.
    /// </summary>
    public bool IsEqual(PropertyParam other)
    {
        if (m_paramType != other.m_paramType)
            return false;

        switch (m_paramType)
        {
            case PropertyDefinition.ParamType.Int:
                return m_value.Int == other.m_value.Int;
            case PropertyDefinition.ParamType.Prefab:
                return m_value.Prefab == other.m_value.Prefab;
        }

        return false;
    }

    private Value m_value;
    private PropertyDefinition.ParamType m_paramType;
    private bool m_isValid;


    /// <summary>
    /// The kind is transferred first because on a read it picks which value branch runs. The result
    /// of the Int transfer is not checked, and the method returns true in every case, so a failed
    /// read shows only through IsValid.
    /// </summary>
    public bool Transfer(Archive archive)
    {
        bool transferError = false;

        if (!archive.TransferEnum<PropertyDefinition.ParamType>(ref m_paramType))
            transferError = true;

        switch (m_paramType)
        {
            case PropertyDefinition.ParamType.Int:
                archive.TransferInt(ref m_value.Int);
                break;
            case PropertyDefinition.ParamType.Prefab:
                
                if( !archive.TransferPrefabReference( ref m_value.Prefab, true ) )
                    transferError = true;
                break;
        }

        // if any transfers fail, invalidate the object
        // careful not to invalidate on a write
        if (archive.IsRead())
        {
            // On a write, m_isValid keeps its current value.
            m_isValid = !transferError;
        }

        return true;
    }
}
}
