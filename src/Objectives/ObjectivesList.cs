/*
 * Creates one ObjectiveItem under this transform for each root objective from ObjectivesManager
 * and binds it to that objective.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelmeLin.UserProfile;
using WelmeLin.Utils;

namespace WelmeLin.Objectives
{
public class ObjectivesList : MonoBehaviour
{
    [SerializeField] private ObjectiveItem _objectiveItemPrefab;
    [SerializeField] private Text _moduleNameText;
    
    List<ObjectiveItem> ObjectiveItems = new List<ObjectiveItem>();

    private void Start()
    {
        // The items are built only once, so root objectives added after Start get no item.
        InstantiateObjectiveItems();
    }

    void InstantiateObjectiveItems()
    {
        foreach (Objective objective in Singleton<ObjectivesManager>.Instance.RootObjectives)
        {
            ObjectiveItem item = Instantiate(_objectiveItemPrefab, Vector3.zero, Quaternion.identity, transform);
            item.SetupObjectiveItem(objective);
            ObjectiveItems.Add(item);
        }
    }

}
}
