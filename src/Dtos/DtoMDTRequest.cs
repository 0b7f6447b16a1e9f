namespace WMSMobile.Dtos;

/// <summary>
/// The body of a movement: entries and exits carry the same fields. The nested objects and the list
/// exist from construction, so CargarDto can assign into them.
/// </summary>
public abstract class DtoMDTRequest
{
    public string Fecha { get; set; }
    public DtoCuit PropietarioCuit { get; set; } = new DtoCuit();
    public string Comentario { get; set; }
    public DtoCuit CuitTransportista { get; set; } = new DtoCuit();
    public string RemitoLetra { get; set; }
    public string RemitoCentro { get; set; }
    public string RemitoNumero { get; set; }
    public List<Producto> Detalles { get; set; } = new List<Producto>();

    public class DtoCuit
    {
        public string Numero { get; set; }
    }

    public class Producto
    {
        public string CodigoProducto { get; set; }
        public string TipoBulto { get; set; }
        public string Lote { get; set; }
        public string LoteVencimiento { get; set; }
        public string Serie { get; set; }
        public string Posicion { get; set; }
        public string Cantidad { get; set; }
        public string CodigoEstadoProducto { get; set; }
    }
}

public class DtoMDTEntradaRequest : DtoMDTRequest
{
}

public class DtoMDTSalidaRequest : DtoMDTRequest
{
}
