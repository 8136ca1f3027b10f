/*
 * Money reward using the base delivery reward behaviour without changes.
 */
using UnityEngine;

public class DeliveryRewardMoney : DeliveryReward
{    
}
