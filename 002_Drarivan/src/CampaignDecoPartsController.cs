using UnityEngine;

public static class CampaignDecoPartsController
{
}
