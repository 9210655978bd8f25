/*
 * Remembers the world positions of five card objects and later moves the cards back to them.
 * Getcardposition fills any unassigned card from the tags card0 to card4 and records its position.
 * ResetCardPos looks the cards up the same way and restores the saved positions. It must run after
 * Getcardposition, otherwise the saved positions are still zero and the cards move to the origin.
 */
using UnityEngine;

public class CardAction : MonoBehaviour
{
    public GameObject card1;
    public GameObject card2;
    public GameObject card3;
    public GameObject card4;
    public GameObject card5;

    private Vector3 card1Pos;
    private Vector3 card2Pos;
    private Vector3 card3Pos;
    private Vector3 card4Pos;
    private Vector3 card5Pos;

    public void Getcardposition()
    {
        // Fields are numbered from 1 but tags from 0: card1 uses tag card0 and card5 uses card4.
        // Cards already assigned in the Inspector are kept.
        if ( card1 == null )
        {
            card1 = GameObject.FindGameObjectWithTag( "card0" );
        }
        if ( card2 == null )
        {
            card2 = GameObject.FindGameObjectWithTag( "card1" );
        }
        if ( card3 == null )
        {
            card3 = GameObject.FindGameObjectWithTag( "card2" );
        }
        if ( card4 == null )
        {
            card4 = GameObject.FindGameObjectWithTag( "card3" );
        }
        if ( card5 == null )
        {
            card5 = GameObject.FindGameObjectWithTag( "card4" );
        }
        // All five cards must be found. A card that is neither assigned nor tagged stays null, and
        // reading its transform throws.
        card1Pos = card1.gameObject.transform.position;
        card2Pos = card2.gameObject.transform.position;
        card3Pos = card3.gameObject.transform.position;
        card4Pos = card4.gameObject.transform.position;
        card5Pos = card5.gameObject.transform.position;
    }

    public void ResetCardPos()
    {
        if ( card1 == null )
        {
            card1 = GameObject.FindGameObjectWithTag( "card0" );
        }
        if ( card2 == null )
        {
            card2 = GameObject.FindGameObjectWithTag( "card1" );
        }
        if ( card3 == null )
        {
            card3 = GameObject.FindGameObjectWithTag( "card2" );
        }
        if ( card4 == null )
        {
            card4 = GameObject.FindGameObjectWithTag( "card3" );
        }
        if ( card5 == null )
        {
            card5 = GameObject.FindGameObjectWithTag( "card4" );
        }
        //card1のポジションが設定されていない場合
        if (card1 == null) return;
        card1.transform.position = new Vector3(card1Pos.x, card1Pos.y, card1Pos.z);
        if (card2 == null) return;
        card2.transform.position = new Vector3(card2Pos.x, card2Pos.y, card2Pos.z);
        if (card3 == null) return;
        card3.transform.position = new Vector3(card3Pos.x, card3Pos.y, card3Pos.z);
        if (card4 == null) return;
        card4.transform.position = new Vector3(card4Pos.x, card4Pos.y, card4Pos.z);
        if (card5 == null) return;
        card5.transform.position = new Vector3(card5Pos.x, card5Pos.y, card5Pos.z);
    }
}
