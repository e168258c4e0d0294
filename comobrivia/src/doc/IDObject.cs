namespace com.obrivia.doc {
    public class IDObject {
        public IDObject() {
        }
        /// <summary>
        /// Empty virtual method, so calling it on this base class does nothing.
        /// </summary>
        public virtual void SetMainFrm(object mainfrm, object imdb) {
        }
    }
}
