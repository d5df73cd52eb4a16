using GeneralNameSpace;
/// <summary>
/// Base for anything that spends energy; energy is kept within 0..fullEnergy by AddEnergy, while
/// subclasses may lower it directly.
/// </summary>
public class Machine : SpaceObject {
    public float energy { get; protected set; } // уровень энергии устройства
    public bool isReady { get; protected set; } = true; // готовность машины для использования
    public bool isReserve { get; private set; } // флаг резерва

    protected float fullEnergy = 1000f; // полный уровень энергии устройства

    public const float MOVE_COST = 1f; // цена перемещения на 1 единицу расстояния
    public const float SHOT_COST = 2f; // цена выстрела 
    public const float FLY_COST = 10f; // цена взлета

    // возвращаем уровень энергии устройства
    public float GetEnergy() {
        return energy;
    }
    // возвращаем относительный уровень энергии устройства
    public float GetPercentEnergy() {
        // Ratio of current to full energy, e.g. 350 of 700 gives 0.5; a subclass that sets
        // fullEnergy to zero would divide by zero here.
        return energy / fullEnergy;
    }
    // добавляем энергию
    public virtual void AddEnergy(float value) {
        energy += value;
        // Clamping lets callers pass negative values to drain energy without going below zero or
        // above the tank size.
        energy = UnityEngine.Mathf.Clamp(energy, 0f, fullEnergy);
    }
    // запрос на танкирование
    public void EmergencyTanking() {
        // A tanking task is queued only when this machine is below full and the global store holds
        // more than 50 plus one frame's worth at 100 per second, e.g. 51.6 at a 60 fps delta.
        if (GetPercentEnergy() < 1f && SystemStatus.status.energy > 50f + 100 * UnityEngine.Time.deltaTime) SC.System.robotsAI.RegisterNewTask(this, AITaskType.Tank);
    }
    // запрос на ремонт
    public void Repair() {
        SC.System.robotsAI.RegisterNewTask(this, AITaskType.Repair);
    }

    // пргрузка сцены
    private void OnEnable() {
        base.OnEnable();
        // устанавливаем полный уровень энергии, после загрузки уровня он обновится на тот, который сохранили при выходе
        energy = fullEnergy;
    }
}
