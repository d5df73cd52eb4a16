/// <summary>
/// Applies the effect of researching the technology at an index and then marks that index as
/// researched. Indices 0 and 1 unlock weapons. Indices 2 and 3 unlock 20 and 30 building slots
/// around the first hub, wrapping around the slot ring, and 4 unlocks every slot. Indices 5 to 7
/// open building unlock entries, and 8 and 9 open machine entries. Indices 3 and 4 also mark the
/// smaller slot technologies as researched.
/// </summary>
public class Technology
{
    public static void UnlockTechnology(int index)
    {
        switch (index)
        {
            case 0:
                SystemStatus.status.isCarabineUnlocked = true;
                break;
            case 1:
                SystemStatus.status.isShotgunUnlocked = true;
                break;
            case 2:
                // Covers ten slots before the hub to nine after. For example, a hub on slot 4 of
                // 40 unlocks 34 to 39 and 0 to 13.
                int ind1 = SC.System.elysium.architecture.GetBuildingsOfType<Hub>()[0].slot.index - 10;
                for (int i = 0; i < 20; i++)
                {
                    ind1 %= SystemStatus.status.buildingSlotData.Length;
                    ind1 = ind1 >= 0 ? ind1 : ind1 + SystemStatus.status.buildingSlotData.Length;
                    SC.System.elysium.architecture.GetSlot(ind1).UpdateSlot(true);
                    SystemStatus.status.buildingSlotData[ind1].isUnlocked = true;
                    ind1++;
                }
                break;
            case 3:
                // Marks the 20-slot technology as done too, since this range contains it.
                SystemStatus.status.technologyStatus[2] = true;
                // Covers fifteen slots before the hub to fourteen after, with the same wraparound
                // as index 2.
                int ind2 = SC.System.elysium.architecture.GetBuildingsOfType<Hub>()[0].slot.index - 15;
                for (int i = 0; i < 30; i++)
                {
                    ind2 %= SystemStatus.status.buildingSlotData.Length;
                    ind2 = ind2 >= 0 ? ind2 : ind2 + SystemStatus.status.buildingSlotData.Length;
                    SC.System.elysium.architecture.GetSlot(ind2).UpdateSlot(true);
                    SystemStatus.status.buildingSlotData[ind2].isUnlocked = true;
                    ind2++;
                }
                break;
            case 4:
                // Unlocking every slot also marks both smaller slot technologies as done.
                SystemStatus.status.technologyStatus[3] = true;
                SystemStatus.status.technologyStatus[2] = true;
                for (int i = 0; i < SystemStatus.status.buildingSlotData.Length; i++)
                {
                    SC.System.elysium.architecture.GetSlot(i).UpdateSlot(true);
                    SystemStatus.status.buildingSlotData[i].isUnlocked = true;
                }
                break;
            case 5:
                SystemStatus.status.buildingUnlockStatus[8] = true;
                SystemStatus.status.buildingUnlockStatus[9] = true;
                SystemStatus.status.buildingUnlockStatus[10] = true;
                break;
            case 6:
                SystemStatus.status.buildingUnlockStatus[4] = true;
                SystemStatus.status.buildingUnlockStatus[5] = true;
                SystemStatus.status.buildingUnlockStatus[7] = true;
                break;
            case 7:
                SystemStatus.status.buildingUnlockStatus[11] = true;
                break;
            case 8:
                SystemStatus.status.machinesUnlockStatus[3] = true;
                SystemStatus.status.machinesUnlockStatus[4] = true;
                SystemStatus.status.machinesUnlockStatus[5] = true;
                break;
            case 9:
                SystemStatus.status.machinesUnlockStatus[6] = true;
                SystemStatus.status.machinesUnlockStatus[7] = true;
                SystemStatus.status.machinesUnlockStatus[8] = true;
                break;
        }
        // An index outside 0 to 9 skips the switch but is still marked here.
        SystemStatus.status.technologyStatus[index] = true;
    }
}
