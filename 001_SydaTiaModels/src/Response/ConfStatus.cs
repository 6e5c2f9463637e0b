namespace SydaTia.Models.Response {
    public enum ConfStatus {
        Success = 0,
        Progressing = 2
    }
}
