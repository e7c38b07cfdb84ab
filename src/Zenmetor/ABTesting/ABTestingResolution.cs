namespace Zenmetor.ABTesting{
    /// <summary>
    /// groupId is set by the constructor; because the setter is private, outside code cannot change
    /// it afterwards.
    /// </summary>
    public class ABTestingResolution {
        public int groupId{ get; private set; }
        public ABTestingResolution(int groupId) {
            this.groupId = groupId;
        }
    }
}
