namespace MotionLib
{
    // #################################### Обработчик события ########################################

    public delegate void ECAM_TableDataEvent(object sender, ECAM_TableDataEvent_Args e);
}
