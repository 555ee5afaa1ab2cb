/*
 * Uses the MissionBoard behavior unchanged and adds no members of its own.
 */
using UnityEngine;

public class OrderMissionBoard : MissionBoard {
}
