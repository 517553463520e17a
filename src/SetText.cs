/*
 * Writes a GameObject's name or a float into the Text component on this object, and does nothing
 * if there is none.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class SetText : MonoBehaviour
{
    public bool m_FlaotToIntText = false;

    void Set( string text )
    {
        Text textComp = GetComponent<Text>();
        if ( textComp != null )
            textComp.text = text;
    }

	public void SetGameObjectName( GameObject obj )
    {
        Set( obj.name );
    }

    public void SetFloat(float f)
    {
        // When false, 3.14159 shows as "3.14"; when true, Mathf.RoundToInt rounds halves to even,
        // so 2.5 shows as "2".
        if(!m_FlaotToIntText)
        {
            Set( f.ToString( "F2" ) );
        }
        else
        {
            Set( Mathf.RoundToInt(f).ToString() );
        }
    }
}
