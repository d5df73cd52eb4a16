using UnityEngine;

// диоды меняющие свою видимость в зависимости от скорости
public class MachineDiods {
    /// <summary>
    /// Light sprites under one parent, lit in proportion to speed.
    /// </summary>
    private SpriteRenderer[] diods; // спириты диодов

    // конструктор получает во владение родитель дидов(используется в машинке и автомобиле)
    public MachineDiods(Transform diodsParent) {
        // The order of children decides which diod lights first in Accelerate and which last in
        // AccelerateBackward.
        diods = diodsParent.GetComponentsInChildren<SpriteRenderer>(); 
    }
    // протяжное торможение
    public void Brake() {
        for (int i = 0; i < diods.Length; i++) diods[i].enabled = true; // включаем все диоды
    }
    // равномерное ускорение
    public void Accelerate(float percent) {
        for (int i = 0; i < diods.Length; i++) {
            // Diod i lights once percent passes i/count; with 4 diods, 0.3 lights diods 0 and 1,
            // and percent 0 lights none.
            if (percent > (float)i / diods.Length) diods[i].enabled = true;
            else diods[i].enabled = false;
        }
    }
    // равномерное ускорение в обратную сторону
    public void AccelerateBackward(float percent) {
        for (int i = diods.Length - 1; i >= 0; i--) {
            // Lit from the end, using >=; with 4 diods, 0.5 lights diods 3 and 2, and percent 1
            // lights all.
            if (percent >= ((float)diods.Length - i) / diods.Length) diods[i].enabled = true;
            else diods[i].enabled = false;
        }
    }
    // бездействие
    public void Idle() {
        for (int i = 0; i < diods.Length; i++) diods[i].enabled = false; // выключаем все диоды
    }
}
