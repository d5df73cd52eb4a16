using GeneralNameSpace;
using UnityEngine;

// все что может принимать управление игроком наследует класс ControlableMachine
public abstract class ControlableMachine : Machine {
    /// <summary>
    /// Index into SystemStatus.status.machinesData; it must be set through SetDataIndex before
    /// saving or restoring energy.
    /// </summary>
    protected int dataIndex; // индекс данных относящихся на данный аппарат

    public StatusUI statusUI { get; protected set; } // User Interface данного управляемого аппарата

    // логика инициализации для каждого конкретного аппарата
    public abstract void Enable();

    // задание индекса данных
    public void SetDataIndex(int dataIndex) {
        // Each call adds another handler, so calling this twice on one machine writes its data
        // twice per save.
        SystemStatus.onSaved += OnSaved;
        this.dataIndex = dataIndex;
    }
    /// <summary>
    /// Scraps the machine: its save entry is freed, so the machine port can build it again.
    /// </summary>
    public void Remove() {
        isDead = true;
        SystemStatus.status.machinesData[dataIndex].isActive = false;
        SC.System.uiController.RemoveObjectUI(this);
        Destroy(gameObject);
    }
    private void OnDestroy() {
        SystemStatus.onSaved -= OnSaved;
    }
    public void RecreateEnergyLevel() {
        // Restores the absolute level from the saved fraction, e.g. 0.4 of a 700 tank gives 280.
        energy = SystemStatus.status.machinesData[dataIndex].energyPercent * fullEnergy;
    }

    // делегат который вызовется при сохранении игры 
    private void OnSaved() {
        // A missing data entry or status object on save is swallowed, so the save goes on without
        // this machine.
        try {
            // A dead machine keeps whatever values were last saved for it.
            if (!isDead) {
                // сохраняем в объект данных данные о состоянии аппарата
                SystemStatus.status.machinesData[dataIndex].healthPercent = GetPercentHealth();
                SystemStatus.status.machinesData[dataIndex].energyPercent = GetPercentEnergy();
            }
        } catch (System.NullReferenceException) {
        }
    }
}
