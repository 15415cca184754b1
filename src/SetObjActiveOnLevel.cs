/*
 * On start, uses the current mission level as an index to activate one object and deactivate a
 * group of objects. Both arrays need an entry for every mission level that can occur.
 */
using UnityEngine;

public class SetObjActiveOnLevel : MonoBehaviour
{
    public GameObject[] setActiveObj;

    [System.Serializable]
    public class InactiveObjects
    {
        public GameObject[] objects;
    }

    public InactiveObjects[] setInactiveObj;

    void Start()
    {
        if(setActiveObj[PlayerData.missionLevel] != null){
            setActiveObj[PlayerData.missionLevel].SetActive(true);            
        }

        if (setInactiveObj[PlayerData.missionLevel] != null)
        {
            foreach (var item in setInactiveObj[PlayerData.missionLevel].objects)
            {
                item.SetActive(false);
            }
        }
    }
}
