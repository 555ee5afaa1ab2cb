/*
 * Mission board for drop missions, with no behaviour added to MissionBoard.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropMissionBoard : MissionBoard
{

}
