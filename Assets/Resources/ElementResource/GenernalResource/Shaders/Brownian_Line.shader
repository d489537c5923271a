Shader "Brownian/Line" {}
